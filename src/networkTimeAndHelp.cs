/*
 * Sends either the remaining time or a hint's lock index in one 5-byte message, and passes it to
 * the game manager on receipt.
 */
using UnityEngine;

public class networkTimeAndHelp : networkObject {

	// Use this for initialization
	void Start () {
        setID();
    }

    public void sendTime(float timeLeft) {

        float[] timeArray = new float[1];
        timeArray[0] = timeLeft;

        // Byte 0 is a flag, 1 for time and 0 for a hint. Bytes 1-4 hold a float time or an int
        // index in native byte order.
        byte[] bytes = new byte[5];
        bool[] isTime = new bool[1];
        isTime[0] = true;
        System.Buffer.BlockCopy(isTime, 0, bytes, 0, 1);
        System.Buffer.BlockCopy(timeArray, 0, bytes, 1, 4);

        // Passing `false` selects reliable delivery.
        sendUpdate(bytes, false);
    }

    public void sendHelp(int lockIndex) {

        byte[] bytes = new byte[5];
        int[] indexArray = new int[1];
        indexArray[0] = lockIndex;
        bool[] isTime = new bool[1];
        isTime[0] = false;

        System.Buffer.BlockCopy(isTime, 0, bytes, 0, 1);
        System.Buffer.BlockCopy(indexArray, 0, bytes, 1, 4);

        sendUpdate(bytes, false);
    }

    public override void parse(ulong senderid, byte[] msg) {
        // Messages under 5 bytes are ignored. The flag byte decides whether bytes 1-4 are read as
        // a float or an int.
        if (msg.Length < 5) {
            return;
        }
        bool[] isTime = new bool[1];
        System.Buffer.BlockCopy(msg, 0, isTime, 0, 1);
        if (isTime[0]) {
            float[] timeArray = new float[1];
            System.Buffer.BlockCopy(msg, 1, timeArray, 0, 4);
            Singleton<GameManager>.instance.setTime(timeArray[0]);
        }
        else {
            int[] indexArray = new int[1];
            System.Buffer.BlockCopy(msg, 1, indexArray, 0, 4);
            Singleton<GameManager>.instance.onNetworkHint(indexArray[0]);
        }
    }
}
