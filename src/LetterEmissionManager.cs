/*
 * Controls emission on this renderer's material: black at start, and in Triggered white at
 * maxIntensity only when none of the listed lights is active and enabled, otherwise black again.
 */
using UnityEngine;

public class LetterEmissionManager : MonoBehaviour
{
    public Light[] lights;
    public float maxIntensity;

    private Material mat;

    // Start is called before the first frame update
    void Start()
    {
        // Reading .material gives this renderer its own material instance, so emission changes
        // don't affect other objects sharing the material.
        mat = GetComponent<Renderer>().material;
        mat.SetColor("_EmissionColor", Color.black);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void Triggered(){
        // Starts true, so an empty lights array counts as all off and turns emission on.
        bool allOff = true;
        foreach(Light light in lights){
            if(light.isActiveAndEnabled){
                allOff = false;
            }
        }
        if(allOff){
            // The intensity is converted with LinearToGammaSpace before it scales white.
            mat.SetColor("_EmissionColor", Color.white * Mathf.LinearToGammaSpace(maxIntensity));
        }
        else
        {
            mat.SetColor("_EmissionColor", Color.black);
        }
    }
}
