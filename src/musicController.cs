using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

//place on radio object, and play with AudioSource
//so it can be played from anywhere by referencing radio object
public class musicController : SoundController
{
    /// <summary>
    /// Phase index: 0 to 3 are the quarters with their clip sets, 4 is the ending, and there the
    /// loop stops.
    /// </summary>
    int quarterIndex = 0;
    private float[] quarterTimes = new float[5];

    float totalTime;

    private float nextWaitTime = 10;
    private bool firstTime = true;

    AudioClip[] clips;
    Vector2 minMaxValues;

    [Header("Quarter 1")]
    public AudioClip[] q1Clips;
    public AudioClip startingClip;
    public Vector2 q1MinMaxValues = new Vector2(0,5);
    [Header("Quarter 2")]
    public AudioClip[] q2Clips;
    public Vector2 q2MinMaxValues = new Vector2(0, 5);
    [Header("Quarter 3")]
    public AudioClip[] q3Clips;
    public Vector2 q3MinMaxValues = new Vector2(0, 5);
    [Header("Quarter 4")]
    public AudioClip[] q4Clips;
    public Vector2 q4MinMaxValues = new Vector2(0, 5);
    float maxQ4ClipLength = 0;

    [Header("Ending")]
    public AudioClip[] q5Clip;
    public float endingTime;

    public override void Start()
    {
        if (GameManager.instance)
        {
            foreach (AudioClip c in q4Clips)
            {
                if (c.length > maxQ4ClipLength)
                    maxQ4ClipLength = c.length;
            }

            totalTime = GameManager.instance.getMaxTimeNum();

            // Fractions of the maximum room time, largest first; quarterTimes holds time remaining,
            // so the phase moves on once the remaining time drops below each value.
            quarterTimes[0] = totalTime * 0.8125f;//443
            quarterTimes[1] = totalTime * 0.5417f;//296
            quarterTimes[2] = totalTime * 0.271f; //148
            // The fourth boundary is set directly from endingTime in seconds, not as a fraction.
            quarterTimes[3] = endingTime; //555
            quarterTimes[4] = 0;

            clips = q1Clips;
            minMaxValues = q1MinMaxValues;
            // we don't change clips on the gamemanager for music on a room
            // so just increment the clip index after a random delay to simulate a feeling of changing mood

            StartCoroutine(playMusic());
        }
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Runs once per clip: waits, moves to the next phase if the time has passed, plays a random
    /// clip from that phase, then starts itself again.
    /// </summary>
    IEnumerator playMusic()
    {
        yield return new WaitForSeconds(nextWaitTime);
        nextWaitTime = 0;

        // if we are on the last phase we don't need to change clips
        if (quarterIndex == 4)
        {
            yield break;
        }

        //check if quarter has changed
        if ( quarterIndex < quarterTimes.Length && GameManager.instance.getTimeNum() < quarterTimes[quarterIndex])
        {
            //change clips
            quarterIndex++;
            clips = q1Clips;
            if (quarterIndex == 1)
            {
                clips = q2Clips;
                minMaxValues = q2MinMaxValues;
            }
            else if (quarterIndex == 2)
            {
                clips = q3Clips;
                minMaxValues = q3MinMaxValues;
            }
            else if (quarterIndex == 3)
            {
                clips = q4Clips;
                minMaxValues = q4MinMaxValues;
            }
            else
            {
                // Phase 4 keeps the previous min/max range for its delay.
                clips = q5Clip;
            }
        }

        //wait until intro clip is done
        if (firstTime)
        {
            // The intro clip is played once, before any random clips.
            firstTime = false;

            nextWaitTime += startingClip.length;
            nextWaitTime += Random.Range(minMaxValues.x, minMaxValues.y);
            PlaySound(startingClip, false);
            StartCoroutine(playMusic());
            yield break;
        }

        int nextClip = Random.Range(0, clips.Length);

        nextWaitTime += clips[nextClip].length;
        nextWaitTime += Random.Range(minMaxValues.x, minMaxValues.y);

        // Cuts the wait short so the next clip starts near the next phase boundary instead of
        // running far past it.
        if (GameManager.instance.getTimeNum() - nextWaitTime < quarterTimes[quarterIndex])
        {
            //if we were going to go over next quarters time we just wait until its done and play clip immediatly
            nextWaitTime = GameManager.instance.getTimeNum() - quarterTimes[quarterIndex] + 0.1f;
        }

        PlaySound(clips[nextClip], false); //nextWaitTime can't be compared to Time.time if we use our own class PlaySound->StartCoroutine

        if (quarterIndex < 4)
        {
            StartCoroutine(playMusic());
        }
    }
}
