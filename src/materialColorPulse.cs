/*
 * Pulses the listed renderers back and forth between two materials. Trigger resets the time,
 * optionally forces the from material, then starts pulsing at once or after triggerDelay. Update
 * ramps t from 0 to 1 over pulseTime and back, pausing fromDelay seconds at the from end of each
 * cycle. Stop halts the pulse and puts the from material back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class materialColorPulse : MonoBehaviour {
    public Material pulseFrom;
    public Material pulseTo;
    public Renderer[] toPulse;
    public float pulseTime = 1.0f;
    public bool forceFrom = true;
    public float triggerDelay = 0;
    public float fromDelay = 0;
    float currentFromDelay = 0;


    bool pulsing = false;
    float currentTime = 0.0f;
    bool returning = false;

    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        if (pulsing)
        {

            if(currentFromDelay > 0)
            {
                currentFromDelay -= Time.deltaTime; //Delay after fading back, before fading in to the pulsed color
                return;
            }
            if (returning)
            {
                currentTime -= Time.deltaTime;
            }
            else
            {
                currentTime += Time.deltaTime;
            }

            if (currentTime > pulseTime)
            {
                // Clamped so t never goes above 1 at the turn.
                currentTime = pulseTime;
                returning = true;
            }
            else if(currentTime <= 0)
            {
                // Restarts one frame in rather than at zero; with pulseTime 1 and a 0.02 s frame,
                // t starts again at 0.02.
                currentTime = Time.deltaTime;
                returning = false;
                currentFromDelay = fromDelay;
            }

            float t = currentTime / pulseTime;

            foreach(Renderer r in toPulse)
            {
                // Reading r.material gives each renderer its own material instance, so the blend
                // changes only that renderer.
                r.material.Lerp(pulseFrom, pulseTo, t);
            }
        }
    }

    public void Trigger()
    {
        currentTime = 0;
        if(pulseFrom == null)
        {
            // With no from material, a copy of the first renderer's current material is used, so
            // toPulse needs at least one entry.
            pulseFrom = new Material(toPulse[0].material);
        }else if (forceFrom)
        {
            foreach (Renderer r in toPulse)
            {
                r.material = pulseFrom;
            }
        }

        if (triggerDelay == 0)
        {
            pulsing = true;
        }
        else
        {
            StartCoroutine(TriggerWithDelay());
        }
    }

    IEnumerator TriggerWithDelay()
    {
        yield return new WaitForSeconds(triggerDelay);
        pulsing = true;
    }

    public void Stop()
    {

        pulsing = false;
        currentTime = 0;
        //force reset of material
        foreach (Renderer r in toPulse)
        {
            r.material = pulseFrom;
        }
    }
}
