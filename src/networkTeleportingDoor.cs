/*
 * Broadcasts a one-byte message when the door is used, and each received message runs the door's
 * networked use whatever its content.
 */
using UnityEngine;

public class networkTeleportingDoor : networkObject {

    teleportingDoor myDoor;

    // Use this for initialization
    void Start () {
        myDoor = GetComponent<teleportingDoor>();
        setID();
	}
	
    public void toggle() {
        byte[] bytes = new byte[1];
        sendUpdate(bytes);
    }

    public override void parse(ulong senderid, byte[] msg) {
        myDoor.networkStartUsing();
    }
}
