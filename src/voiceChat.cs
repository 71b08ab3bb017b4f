/*
 * Captures the local Steam voice each frame while in a lobby with voice enabled, tags each frame
 * with an increasing packet id and sends it. Frames with no captured audio go out as a one-byte
 * silence marker. Received messages are split back into id and payload, decompressed to 16-bit PCM
 * at 11025 Hz, and queued on the sender's playerWrapper for playback.
 */
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class voiceChat : networkObject
{
    bool recording;
    ulong mypacketID;
    // Start is called before the first frame update
    void Start()
    {
        netID = 2;
        setID();
    }

    /// <summary>
    /// Clearing the flag makes Update restart recording the next time the component is enabled in a
    /// lobby.
    /// </summary>
    private void OnDisable()
    {
        SteamUser.StopVoiceRecording();
        recording = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (NetworkManager.instance)
        {
            if (NetworkManager.instance.GetInLobby() && NetworkManager.instance.voice)
            {
                if (!recording)
                {
                    recording = true;
                    SteamUser.StartVoiceRecording();
                }
                uint bytesWritten = 0;
                byte[] voiceData = new byte[10000];
                // The id advances every frame, whether voice or silence is sent, so receivers see
                // one id per sender frame.
                ulong[] packetId = new ulong[1];
                packetId[0] = mypacketID;
                mypacketID++;
                EVoiceResult result = SteamUser.GetVoice(true, voiceData, (uint)voiceData.Length, out bytesWritten);

                if (result == EVoiceResult.k_EVoiceResultOK && bytesWritten > 0)
                {
                    // The layout is 8 bytes of packet id in machine byte order, followed by the
                    // compressed data; 300 bytes of voice make a 308-byte message.
                    byte[] fullMessage = new byte[sizeof(ulong) * packetId.Length + bytesWritten];
                    System.Buffer.BlockCopy(packetId, 0, fullMessage, 0, sizeof(ulong) * packetId.Length);
                    System.Buffer.BlockCopy(voiceData, 0, fullMessage, sizeof(ulong) * packetId.Length, (int)bytesWritten);

                    voiceData = null;

                    sendUpdate(fullMessage, true);
                }
                else
                {
                    // A silence message is exactly 9 bytes: the id and one zero byte. The receiver
                    // detects it by length alone.
                    byte[] fullMessage = new byte[sizeof(ulong) * packetId.Length + 1];
                    byte[] removeSilence = new byte[1];
                    System.Buffer.BlockCopy(packetId, 0, fullMessage, 0, sizeof(ulong) * packetId.Length);
                    System.Buffer.BlockCopy(removeSilence, 0, fullMessage, sizeof(ulong) * packetId.Length, 1);

                    voiceData = null;

                    sendUpdate(fullMessage, true);
                }
            }
            else
            {
                recording = false;
                SteamUser.StopVoiceRecording();
            }
        }
    }

    IEnumerator testRoutine(ulong senderid, byte[] origmsg)
    {
        // Room for 16000 16-bit samples, about 1.45 s at 11025 Hz.
        byte[] uncompressed = new byte[32000];
        uint BytesWritten = 0;

        ulong[] packetId = new ulong[1];
        if (origmsg == null || origmsg.Length < sizeof(ulong) * packetId.Length)
        {
            yield break;
        }
        System.Buffer.BlockCopy(origmsg, 0, packetId, 0, sizeof(ulong) * packetId.Length);

        byte[] compressed = new byte[origmsg.Length - sizeof(ulong) * packetId.Length];
        System.Buffer.BlockCopy(origmsg, sizeof(ulong) * packetId.Length, compressed, 0, compressed.Length);
        EVoiceResult result = EVoiceResult.k_EVoiceResultOK;
        // Any 9-byte message takes this path, so its single payload byte is passed on as a silence
        // packet instead of being decompressed.
        if (origmsg.Length == sizeof(ulong) * packetId.Length + 1)
        {
            //this is a silence frame
            BytesWritten = 1;
        }
        else
        {
            // The requested rate of 11025 Hz matches the streamed clip in SteamVoiceChatPeer, so
            // the samples play at the right speed.
            result = SteamUser.DecompressVoice(compressed, (uint)(compressed.Length), uncompressed, (uint)uncompressed.Length, out BytesWritten, (uint)(44100 * 0.25));
        }

        if (result == EVoiceResult.k_EVoiceResultOK && BytesWritten > 0)
        {
            byte[] adjusted = new byte[BytesWritten];
            System.Buffer.BlockCopy(uncompressed, 0, adjusted, 0, (int)BytesWritten);
            uncompressed = null;
            playerWrapper pw = PlayerManager.instance.GetPlayer(senderid);
            if (BytesWritten == 1)
            {
                pw.addQueue(packetId[0], adjusted, true);
            }
            else
            {
                pw.addQueue(packetId[0], adjusted, false);
            }
        }
        // Nothing before this yield waits, so the whole message is handled inside the
        // StartCoroutine call.
        yield return null;
    }

    public override void parse(ulong senderid, byte[] msg)
    {
        //just pass these to the play
        StartCoroutine(testRoutine(senderid, msg));
    }
}
