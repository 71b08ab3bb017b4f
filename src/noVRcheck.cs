/*
 * For the local player, when SteamVR is not active, replaces this object with a non-VR
 * first-person prefab. The prefab gets the same position, rotation and parent, and this object
 * then destroys itself.
 */
using UnityEngine;
using UnityEngine.Networking;

public class noVRcheck : NetworkBehaviour {
    public GameObject noVRPrefab;
    void Start()
    {
        if(!SteamVR.active && isLocalPlayer)
        {
            GameObject noVR = Instantiate(noVRPrefab, transform.position, transform.rotation, transform.parent);
            // The spawned controller is flagged as local because it replaces the local player
            // object destroyed next.
            noVR.GetComponent<FirstPersonController>().isLocalPlayer = true;
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update () {
		
	}
    void UNetVersion()
    { }
    /// <summary>
    /// Nothing is written or read; new bool() is false, so OnSerialize always returns false.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool retVal = new bool();
        return retVal;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}
