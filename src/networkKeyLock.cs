/*
 * Sends a key-lock use to other peers as an int array. On receipt, it unlocks the local `LockKey`
 * with the first int.
 */
using UnityEngine;

public class networkKeyLock : networkObject {

    LockKey myLock;

    public bool selfDisable;

    // Start is called before the first frame update
    void Start() {
        setID();

        myLock = GetComponent<LockKey>();
        if (selfDisable) {
            gameObject.SetActive(false);
        }
    }

    public void onUse(int[] ruleIndex) {
        if (Singleton<NetworkManager>.instance != null) {
            Singleton<NetworkManager>.instance.sendToAll(netID, ruleIndex);
        }
    }

    public override void parse(ulong senderid, byte[] msg) {
        // Integer division drops trailing bytes. A payload under 4 bytes gives no ints and is
        // ignored, and only the first int is used.
        int[] newMsg = new int[msg.Length / 4];
        if (newMsg.Length == 0) {
            return;
        }
        System.Buffer.BlockCopy(msg, 0, newMsg, 0, newMsg.Length * 4);//convert from bytes
        myLock.networkUnlock(newMsg[0]);
    }
}
