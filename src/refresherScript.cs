using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/* Make sure anything that needs refresh is under the probe */

[RequireComponent(typeof(ReflectionProbe))]
public class refresherScript : MonoBehaviour {
    private ReflectionProbe pr;

    // Use this for initialization
    void Start () {
        pr = GetComponent<ReflectionProbe>();
        refresh();
    }

    public void refresh()
    {
        StartCoroutine(coRefresh());
    }

    /// <summary>
    /// Waits one frame before rendering the probe.
    /// </summary>
    IEnumerator coRefresh()
    {
        yield return null;
        pr.RenderProbe();
    }
}
