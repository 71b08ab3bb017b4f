/*
 * Shares a combination lock's digits. `onUse` broadcasts the int array, and `parse` writes each
 * int into the digit at the same position, then tries to unlock.
 */
using UnityEngine;

public class networkLock : networkObject {

    

    IUnlockable myLock;

	// Use this for initialization
	void Start () {
        setID();
        myLock = GetComponent<IUnlockable>();
	}

    public void onUse(int[] combination) {
        if (Singleton<NetworkManager>.instance != null) {
            Singleton<NetworkManager>.instance.sendToAll(netID, combination);
        }
    }

    public override void parse(ulong senderid, byte[] msg) {
        int[] newMsg = new int[msg.Length / 4];
        // A payload whose length is not a multiple of 4 loses its trailing bytes.
        System.Buffer.BlockCopy(msg, 0, newMsg, 0, newMsg.Length * 4);//convert from bytes

        if (myLock == null) {
            // The component is fetched again if a message arrives before `Start` has cached it.
            myLock = GetComponent<IUnlockable>();
        }

        for (int i = 0; i < newMsg.Length; i++) {
            myLock.changeDigit(i, newMsg[i]);
        }
        myLock.tryUnlock(true);
    }
}
