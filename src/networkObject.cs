using UnityEngine;

/// <summary>
/// Base class for synced objects. netID is the routing key for messages, and two objects with the
/// same ID collide.
/// </summary>
public class networkObject : MonoBehaviour {

    //Value given to the network manager to identify this object
    //NOTE: every item SHOULD have a different ID
    [SerializeField]
    public int netID;

	// Use this for initialization
	void Start () {
        setID();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Without a NetworkManager this does nothing, and the object never receives messages.
    /// </summary>
    public void setID() {
        if (Singleton<NetworkManager>.instance != null) {
            Singleton<NetworkManager>.instance.connectObject(this, netID);
        }
    }
    public void sendUpdate(byte[] msg, bool unreliable = false) {
        if (Singleton<NetworkManager>.instance != null) {
            Singleton<NetworkManager>.instance.sendToAll(netID, msg, unreliable);
        }
    }
    /// <summary>
    /// By default incoming messages are ignored.
    /// </summary>
    public virtual void parse(ulong senderid, byte[] msg) {}

}
