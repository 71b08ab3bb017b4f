using UnityEngine;

// Plays a random click sound, 
public class DigitSoundManager : SoundController
{
    public AudioClip[] SoundsToChoose;
    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
    }
    public void Stop()
    {
        // aSource comes from the base class. Stop does nothing when it is missing.
        if (aSource)
        {
            aSource.Stop();
        }
    }
    public void Play()
    {
        PlayRandom(SoundsToChoose, false);
    }
    // Update is called once per frame
    void Update()
    {

    }

}
