using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Renderer))]
// changes the color of this object randomly when the trigger is called
public class ChangeColor : MonoBehaviour
{
    private Renderer rend;

    /// Initialize
    void Start()
    {
        rend = GetComponent<Renderer>();
        trigger();
    }

    void Update()
    {
    }

    // will change the color randomly
    public void trigger()
    {
        // Each channel is drawn from 0 to 1 and alpha stays 1. Using material changes only this
        // renderer's own copy.
        rend.material.color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
    }
}
