/*
 * Mirrors a switch's on/off state across peers as a single bool byte.
 */
using UnityEngine;

public class networkSwitch : networkObject {

    interactableSwitch mySw;

    public bool selfDisable;

    /// <summary>
    /// Holds the last sent or received state. It is a one-element array so `Buffer.BlockCopy` can
    /// copy it as one byte.
    /// </summary>
    bool[] open = new bool[1];
    
	// Use this for initialization
	void Start () {
        mySw = GetComponent<interactableSwitch>();
        setID();
        if (selfDisable) {
            gameObject.SetActive(false);
        }
	}
	
	public void toggle() {
        open[0] = mySw.state;
        byte[] bytes = new byte[1];
        System.Buffer.BlockCopy(open, 0, bytes, 0, bytes.Length);

        sendUpdate(bytes);
    }

    public override void parse(ulong senderid, byte[] msg) {

        if (msg.Length < 1) {
            return;
        }
        bool[] newMsg = new bool[1];
        System.Buffer.BlockCopy(msg, 0, newMsg, 0, 1);

        // Acts only when the state differs, so a repeated message does not flip the switch back.
        if (mySw.state != newMsg[0]) {
            mySw.networkStartUsing();
            open[0] = newMsg[0];
        }
    }
}
