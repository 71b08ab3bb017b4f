/*
 * Turns the light on at start and scales its starting intensity by an animation curve over
 * time*speed. When a cycle ends, it either deactivates the whole GameObject (oneshot) or clamps to
 * the curve's end and starts over.
 */
using UnityEngine;

public class LightFlickerBurst : MonoBehaviour
{
    public float speed;
    private Light myLight;
    private bool going;
    private float time;
    public AnimationCurve flicker;
    public bool oneshot;

    private float intensity;
    // Start is called before the first frame update
    void Start()
    {
        myLight = GetComponent<Light>();
        time = 0;
        myLight.enabled = true;
        intensity = myLight.intensity;
    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        float between = time * speed;
        if(between >= 1.0f)
        {
            if(oneshot)
            {
                // Deactivating the GameObject stops Update as well; nothing in this class turns it
                // back on.
                gameObject.SetActive(false);
                return;
            }
                
            else
                between = 1.0f;
            time = 0;
        }
        myLight.intensity = flicker.Evaluate(between) * intensity;
    }
    public void reset(){
        time = 0;
    }

}
