/*
 * Checks voice chat between the local player and a remote one in an open lobby. With the
 * microphone on, one packet is sent per frame, each starting with an 8-byte sequence number.
 * Packets from the remote are queued by that number, buffered, and then played.
 */
using System;
using Steamworks;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class VoiceTests : RoomTest
{
    [Fact]
    public void VoiceIsSentEachFrameAndRemoteVoiceIsPlayed()
    {
        OpenLobby();
        MuteMicButton mute = Spawn<MuteMicButton>("Mute", b => new GameObject("Label", typeof(Text)).transform.SetParent(b.transform));
        Assert.False(Net.voice);
        mute.Use();
        Assert.Equal("Mute", mute.GetComponentInChildren<Text>().text);
        Frames(2);
        // 16384 is half of 32768, the full scale of signed 16-bit PCM, so playback should give
        // samples of 0.5.
        SteamStandIn.PushMicrophone(Enumerable.Repeat((short)16384, 400).ToArray());
        Frames(1);
        var sent = Sent(2);
        // Three frames produce three packets, numbered 0, 1 and 2.
        Assert.Equal(Enumerable.Range(0, 3).Select(i => (ulong)i), sent.Select(m => BitConverter.ToUInt64(m, 0)));
        // The first packet carries no speech: 8 bytes of sequence number plus a 1-byte payload.
        Assert.Equal(9, sent[0].Length);
        byte[] spoken = sent[2].Skip(8).ToArray();
        Assert.True(spoken.Length > 1);

        // The remote player speaks the same words for as many packets as playback buffers.
        for (int i = 0; i < SteamVoiceChatPeer.PacketBuffer; i++)
            FromRemote(2, BitConverter.GetBytes((ulong)i).Concat(spoken).ToArray());
        SteamVoiceChatPeer peer = PlayerManager.S.GetPlayer(Remote.Id.m_SteamID).GetComponent<SteamVoiceChatPeer>();
        Assert.False(peer.Buffering);
        AudioSource source = peer.GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        float[] heard = new float[400];
        source.clip.GetData(heard, 0);
        Assert.All(heard, s => Assert.Equal(0.5f, s, 3));

        // Muting stops sending: after one frame to settle, three more frames add no packets.
        mute.Use();
        Frames(1);
        int count = Sent(2).Count;
        Frames(3);
        Assert.Equal(count, Sent(2).Count);
        AssertNoErrors();
    }

    [Fact]
    public void RemoteSilenceIsSkippedAndVoiceQueuesInPacketOrder()
    {
        OpenLobby();
        Net.toggleVoice();
        Frames(1);
        SteamStandIn.PushMicrophone(new short[] { 1000, -1000 });
        Frames(1);
        byte[] spoken = Sent(2).Last().Skip(8).ToArray();

        // Packet 7 carries only a 1-byte payload, like the silent frame above, and is dropped.
        // Packets 9 and 8 arrive out of order, yet the queue keys read 8, 9.
        FromRemote(2, BitConverter.GetBytes(7UL).Concat(new byte[1]).ToArray());
        FromRemote(2, BitConverter.GetBytes(9UL).Concat(spoken).ToArray());
        FromRemote(2, BitConverter.GetBytes(8UL).Concat(spoken).ToArray());
        SteamVoiceChatPeer peer = PlayerManager.S.GetPlayer(Remote.Id.m_SteamID).GetComponent<SteamVoiceChatPeer>();
        Assert.Equal(new ulong[] { 8, 9 }, peer.PacketQueue.Keys);
        // Two queued packets are not enough to end buffering here.
        Assert.True(peer.Buffering);
        AssertNoErrors();
    }
}
