/*
 * Drives a light's intensity along an animation curve, scaled by the light's starting intensity,
 * with time*speed as the curve position from 0 to 1. In loop mode the curve restarts after
 * reaching 1. In oneshot mode the light is restored to its starting intensity, an optional
 * LightSoundController is enabled and this component disables itself. Every intensity change fires
 * OnIntensityChange.
 */
using UnityEngine;
using UnityEngine.Events;
public class LightFlicker : MonoBehaviour
{
    public float speed;
    private Light myLight;
    private bool going;
    private float time;
    public AnimationCurve flicker;
    private float intensity;
    public bool oneshot;
    public LightSoundController SoundToActivate;
    public ButtonEvents events;

    

    // Start is called before the first frame update
    void Start()
    {
        time = 0.0f;
        myLight = GetComponent<Light>();
        // Starting intensity, used as the scale for every curve value.
        intensity = myLight.intensity;
        
    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        // For example, speed 0.5 reaches the end of the curve after two seconds.
        float between = time * speed;
        if(between >= 1.0f)
        {
            if(oneshot)
            {
                myLight.intensity = intensity;
                events.OnIntensityChange.Invoke();
                if(SoundToActivate)
                    SoundToActivate.enabled = true;
                enabled = false;
                return;
            }
                
            // Looping: this frame evaluates the curve's end value, then time restarts from zero.
            between = 1.0f;
            time = 0;
        }
        myLight.intensity = flicker.Evaluate(between) * intensity;
        events.OnIntensityChange.Invoke();
    }
    public void reset(){
        time = 0;
    }

    [System.Serializable]
    public class ButtonEvents
    {
        public UnityEvent OnIntensityChange;
    }

}
