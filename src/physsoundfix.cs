/*
 * Half a second after start, deactivates the listed objects for 0.1 s and then reactivates them.
 * This makes their components run OnDisable and OnEnable again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class physsoundfix : MonoBehaviour
{
    public GameObject[] toReset;

    private void Start()
    {
        StartCoroutine(fix());
    }


    private IEnumerator fix()
    {
        yield return new WaitForSeconds(.5f);
        foreach (GameObject i in toReset)
        {
            i.SetActive(false);
        }

        yield return new WaitForSeconds(0.1f);
        foreach (GameObject i in toReset)
        {
            i.SetActive(true);
        }
    }
}
