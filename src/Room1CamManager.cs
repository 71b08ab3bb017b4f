/*
 * Exposes hooks that switch on three objects and the next room, and on start plays a scripted
 * light sequence. The sequence blinks the light three times and, before the third blink, enables
 * its sound and flicker components.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Room1CamManager : MonoBehaviour
{
    public GameObject gO1;
    public GameObject gO2;
    public GameObject gO3;
    public GameObject nextRoom;
    public GameObject lightToTurnOn;

    // Use this for initialization
    void Start ()
    {
        StartCoroutine(lightLoop());
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void activateObj1()
    {
        gO1.SetActive(true);
    }
    public void activateObj2()
    {
        gO2.SetActive(true);
    }
    public void activateObj3()
    {
        gO3.SetActive(true);
    }
    public void activateNext()
    {
        nextRoom.SetActive(true);
        // Don't need audio listener for current camera anymore
        GetComponent<AudioListener>().enabled = false;
    }

    /// <summary>
    /// Blinks start 6 s, 16 s and 23.5 s after Start. Each blink runs as its own coroutine, so the
    /// waits here are measured from the previous blink's start, not its end.
    /// </summary>
    IEnumerator lightLoop()
    {
        yield return new WaitForSeconds(6);
        StartCoroutine(blinkLight());
        yield return new WaitForSeconds(10);
        StartCoroutine(blinkLight());
        yield return new WaitForSeconds(7.5f);
        lightToTurnOn.GetComponent<LightSoundController>().enabled = true;
        lightToTurnOn.GetComponent<LightFlickerBurst>().enabled = true;
        StartCoroutine(blinkLight());
    }

    /// <summary>
    /// The light shines for 0.15 s, then the object stays active but unlit for 1.35 s before
    /// deactivating, so each blink lasts 1.5 s in total.
    /// </summary>
    IEnumerator blinkLight()
    {
        lightToTurnOn.GetComponent<Light>().enabled = true;
        lightToTurnOn.SetActive(true);
        yield return new WaitForSeconds(0.15f);
        lightToTurnOn.GetComponent<Light>().enabled = false;
        yield return new WaitForSeconds(1.35f);
        lightToTurnOn.SetActive(false);
    }
}
