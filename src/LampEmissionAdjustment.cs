using UnityEngine;

public class LampEmissionAdjustment : MonoBehaviour
{
    private Light mainLight;
    private Color mainLightColor;
    private Material mat;
    public float multiplier = 1f;

    void Start()
    {
        // Renderer.material gives this lamp its own material instance, so emission changes don't
        // affect other renderers.
        mat = GetComponent<Renderer>().material;
        mainLight = GetComponentInChildren<Light>(true);
        // The color is cached once here, so later changes to the light's color never reach the
        // emission.
        mainLightColor = mainLight.color;

        LightFlicker l = GetComponentInChildren<LightFlicker>(true);
        if (l)
            l.events.OnIntensityChange.AddListener(updateEmission);

        StatePropagator sp = GetComponentInChildren<StatePropagator>(true);
        if (sp)
        {
            // The propagator's enable and disable events re-run the update, so the glow follows
            // the light's active state.
            sp.events.OnEnable.AddListener(updateEmission);
            sp.events.OnDisable.AddListener(updateEmission);
        }
        updateEmission();
    }

    public void updateEmission()
    {
        if (mainLight.isActiveAndEnabled)
            mat.SetColor("_EmissionColor", mainLightColor * Mathf.LinearToGammaSpace(mainLight.intensity) * multiplier);
        else
            mat.SetColor("_EmissionColor", Color.black);
    }
}
