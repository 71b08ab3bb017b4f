/*
 * Placed on the player's object. When the local player touches a collider tagged resetSpace, it
 * moves to the object tagged SpawnPoint and restores the scene's starting ambient sky colour.
 */
using UnityEngine;

public class respawner : MonoBehaviour {


    private FirstPersonController fpc;
    private Color originalColor = Color.black;

    // Use this for initialization
    void Start ()
    {
        // Saved at Start so later changes to the ambient colour can be undone on respawn.
        originalColor = RenderSettings.ambientSkyColor;
        fpc = this.GetComponent<FirstPersonController>();
    }

    void OnTriggerEnter(Collider other)
    {
        // The fpc check keeps remote player copies from being teleported locally.
        if(fpc && fpc.isLocalPlayer && other.CompareTag("resetSpace"))
        {
            GameObject toRespawn = GameObject.FindGameObjectWithTag("SpawnPoint");
            transform.position = toRespawn.transform.position;
            switchPPProfile();
        }
    }
    void switchPPProfile()
    {
        RenderSettings.ambientSkyColor = originalColor;
    }
}
