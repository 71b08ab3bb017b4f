using UnityEngine;

public class networkTeleportingDoor : networkObject {

    teleportingDoor mySw;

    // Use this for initialization
    void Start () {
        mySw = GetComponent<teleportingDoor>();
        setID();
	}
	
    public void toggle() {
        byte[] bytes = new byte[1];
        sendUpdate(bytes);
    }

    public override void parse(ulong senderid, byte[] msg) {
        mySw.networkStartUsing();
    }
}
