/*
 * Flickers a light a random number of times at random intervals and strengths. It then restores
 * the light's original intensity and hands it over to its sound and flicker components. The
 * particle systems under the light are switched on and off together with each blink.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Room1Manager : MonoBehaviour {

    public GameObject lightToBlink;

    private Light lightObject;

    private float init_intens;
    private ParticleSystem[] partSystems;

    // Use this for initialization
    void Start()
    {
        lightObject = lightToBlink.GetComponent<Light>();
        // Saved so each blink can scale from it and the loop can restore it afterwards.
        init_intens = lightObject.intensity;
        partSystems = lightToBlink.GetComponentsInChildren<ParticleSystem>();
        StartCoroutine(lightLoop());
    }

    // Update is called once per frame
    void Update()
    {
    }

    IEnumerator lightLoop()
    {
        // The integer overload excludes the upper bound, so this gives 2, 3 or 4 blinks.
        int loops = Random.Range(2, 5);
        for (int i = 0; i < loops; i++)
        {
            // Integer overload again: gaps are whole seconds from 5 to 9.
            yield return new WaitForSeconds(Random.Range(5, 10));
            StartCoroutine(blinkLight(Random.value));
        }
        lightObject.intensity = init_intens;
        lightToBlink.GetComponent<LightSoundController>().enabled = true;
        lightToBlink.GetComponent<LightFlickerBurst>().enabled = true;
    }

    /// <summary>
    /// strength is in 0..1. For example, 0.6 lights the lamp at 60% intensity for 0.3 s, then it
    /// stays dark but active for 2 s before deactivating.
    /// </summary>
    IEnumerator blinkLight(float strength)
    {
        lightObject.enabled = true;
        setEmission(true);
        lightToBlink.SetActive(true);
        lightObject.intensity = init_intens*strength;
        yield return new WaitForSeconds(strength*0.5f);
        lightToBlink.GetComponent<Light>().enabled = false;
        setEmission(false);
        yield return new WaitForSeconds(2);
        lightToBlink.SetActive(false);
    }

    public void setEmission(bool cond)
    {
        foreach(ParticleSystem part in partSystems)
        {
            // The emission module is a struct that writes through to its particle system, so
            // setting enabled on this copy takes effect.
            var partEmission = part.emission;
            partEmission.enabled = cond;
        }
    }

}
