using UnityEngine;

/// <summary>
/// Plays a random open or close clip for a cabinet.
/// </summary>
public class CabinetSoundController : ToggleSoundController
{
    public AudioClip[] cabOpeningSounds;
    public AudioClip[] cabClosingSounds;

    public void PlayCabOpenSound()
    {//custom void function called in the Unity events for the cabinet slide animation
        PlayRandom(cabOpeningSounds, false);

    }

    public void PlayCabCloseSound()
    {
        PlayRandom(cabClosingSounds, false);
    }
}
