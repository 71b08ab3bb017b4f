/*
 * Scrolls the named texture property horizontally by offsetSpeed units per second, resetting the
 * vertical offset to zero each frame.
 */
using UnityEngine;

public class textureOffset : MonoBehaviour {
    Material myMat;
    public float offsetSpeed = 0.1f;
    public string propertyName = string.Empty;

    void Start() {
        // Renderer.material gives this renderer its own material instance, so other objects are
        // not scrolled.
        myMat = gameObject.GetComponent<Renderer>().material;
    }

    void Update() {
        myMat.SetTextureOffset(propertyName, new Vector2(myMat.GetTextureOffset(propertyName).x + Time.deltaTime * offsetSpeed, 0f));
    }
}
