/*
 * Turns off the renderers on this object and its children one and five seconds after each enable,
 * keeping the objects active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class disableRenderers : MonoBehaviour
{
    private void OnEnable()
    {
        StartCoroutine(waitTimeDeactivate(1));
        StartCoroutine(waitTimeDeactivate(5));
    }

    IEnumerator waitTimeDeactivate(float time)
    {

        yield return new WaitForSeconds(time);

        // Gathered after the wait, so renderers added meanwhile are also hidden.
        Renderer[] allRenderers = GetComponentsInChildren<Renderer>();

        foreach (Renderer ren in allRenderers)
        {
            ren.enabled = false;
        }
    }
}
