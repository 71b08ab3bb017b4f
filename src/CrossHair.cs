using UnityEngine;
using VRTK;

// Used for setting/creating the crosshair appearence.
public class CrossHair : MonoBehaviour
{
    /// <summary>
    /// Texture used for crosshair.
    /// </summary>
    public Texture2D crosshairTexture;

    /// <summary>
    /// Hides the crosshair when set.
    /// </summary>
    public bool HideCursor
    {
        set
        {
            // Write-only; set false to show the crosshair again.
            hideCursor = value;
        }
    }
    private bool hideCursor = false;
    private LaserPointer lp;
    private float baseScale = .01f;

    /// <summary>
    /// Debugging check if everything is connected in Unity inspector.
    /// </summary>
    void OnEnable()
    {
        if (crosshairTexture == null)
        {
            // Only logs. OnGUI then draws nothing.
            Debug.Log("No crosshair texture set in the Inspector");
        }
    }

    /// <summary>
    /// Draw crosshair.
    /// </summary>
    void OnGUI()
    {
        // Both sides use Screen.width, so the crosshair stays square; at 1920x1080 it is 19.2
        // pixels wide. The offset also subtracts texture size times baseScale.
        if (!hideCursor && crosshairTexture != null)
        {
            // Assigns Rect for crosshair to be same dimensions as controller anchor.
            // Currenlty adjusts correctly based on resolution.
            GUI.DrawTexture(new Rect((Screen.width - (Screen.width * baseScale)) / 2 - (crosshairTexture.width * baseScale) / 2, (Screen.height - (Screen.height * baseScale)) / 2 - (crosshairTexture.height * baseScale) / 2, Screen.width * baseScale, Screen.width * baseScale), crosshairTexture);
        }

    }
}
