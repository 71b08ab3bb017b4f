/*
 * Plays short menu sounds through one spawned DigitSoundManager per action, each created from a
 * prefab at this object's position. Start spawns every one except the use sound, which is created
 * on its first PlayUse, so a use sound requested before Start still plays. Each Play method stops
 * its instance and then plays it again.
 */
using UnityEngine;

public class OptionsSoundManager : MonoBehaviour
{
    //Left right up down
    public GameObject LeftPrefab, RightPrefab, UpPrefab, DownPrefab, UsePrefab, UnusePrefab;
    DigitSoundManager leftInstance, rightInstance, upInstance, downInstance, useInstance, unuseInstance;
    // Use this for initialization
    public void Start()
    {
        GameObject toInstantiate = Instantiate(LeftPrefab, transform.position, Quaternion.identity);
        leftInstance = toInstantiate.GetComponent<DigitSoundManager>();
        toInstantiate = Instantiate(RightPrefab, transform.position, Quaternion.identity);
        rightInstance = toInstantiate.GetComponent<DigitSoundManager>();
        toInstantiate = Instantiate(UpPrefab, transform.position, Quaternion.identity);
        upInstance = toInstantiate.GetComponent<DigitSoundManager>();
        toInstantiate = Instantiate(DownPrefab, transform.position, Quaternion.identity);
        downInstance = toInstantiate.GetComponent<DigitSoundManager>();
        toInstantiate = Instantiate(UnusePrefab, transform.position, Quaternion.identity);
        unuseInstance = toInstantiate.GetComponent<DigitSoundManager>();
    }

    public void PlayLeft()
    {
        leftInstance.Stop();
        leftInstance.Play();
    }

    public void PlayRight()
    {
        rightInstance.Stop();
        rightInstance.Play();
    }

    public void PlayUp()
    {
        upInstance.Stop();
        upInstance.Play();
    }

    public void PlayDown()
    {
        downInstance.Stop();
        downInstance.Play();
    }

    public void PlayUse()
    {
        if (useInstance) //if use instance exists
        {
            useInstance.Stop();
            useInstance.Play();
        }
        else
        { //for initial use
            // Spawned here on the first call, at the position this object has at that moment.
            GameObject toInstantiate = Instantiate(UsePrefab, transform.position, Quaternion.identity);
            useInstance = toInstantiate.GetComponent<DigitSoundManager>();
            useInstance.Play();
        }
    }

    public void PlayUnuse()
    {
        // Before Start has spawned it, an unuse request is skipped without a sound.
        if (unuseInstance) //if unuse is exists
        {
            unuseInstance.Stop();
            unuseInstance.Play();
        }
    }
}
