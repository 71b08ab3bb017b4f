using UnityEngine;

/// <summary>
/// These values are only held here. Trigger and Start change nothing.
/// </summary>
public class FogSettingsLoader : MonoBehaviour
{
    /// <summary>
    /// Tick this when the player is outside.
    /// </summary>
    public bool disableAllFog; //this should be tick, when the player is outside
    public float m_ConstantFog; //normal full-screen fog
    [Tooltip("Noise multiplies with constant fog and height fog, but not with fog ellipsoids.")]
    [Range(0.0f, 1.0f)]
    public float m_NoiseFogAmount;  // Noise intensity, set to 0 to disable noise.

    public float m_HeightFogAmount;
    /// <summary>
    /// The upper bound stays just below 1 rather than reaching it.
    /// </summary>
    [Range(0.0f, 0.999f)]
    public float m_Anisotropy;

    public float m_HeightFogExponent;
    public float m_HeightFogOffset;

    public float m_AmbientLightIntensity;

    [Header("Size")]
    public float m_NearClip = 0.1f;
    public float m_FarClipMax = 100f;

    [Header("Fog Density")]  
    public float m_GlobalDensityMult = 1f;
    public float m_NoiseFogScale = 1f;
    [Header("Lights")]
    public float m_GlobalIntensityMult = 1f;  // A multiplier for the light intensities
    public Color m_AmbientLightColor = Color.white;

    // Use this for initialization
    void Start ()
    {
	
	}

    public void Trigger()
    {

    }
}
