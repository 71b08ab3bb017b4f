/*
 * Plays one remote player's voice through a streamed, looping mono clip. Incoming packets are
 * decoded from 16-bit PCM to floats and kept in a queue sorted by packet id. The audio read
 * callback drains that queue in id order, one sample at a time. Playback waits until PacketBuffer
 * packets are queued, and when the queue runs dry it outputs zeros and goes back to buffering.
 * Both the arrival path and the dequeue path lock the queue.
 */
using Steamworks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VoiceChatPacket
{
    public ulong PacketId;
    public int Length;
    public byte[] Data;
    public float[] DecodedData;

    public bool IsSilence;

    public VoiceChatPacket()
    {
    }

    /// <summary>
    /// Reads Data as 16-bit signed samples in machine byte order, two bytes each, and scales them
    /// to about -1..1. For example, Length 6 gives 3 samples, and a raw 16384 becomes about 0.5. An
    /// odd Length leaves the last byte unread.
    /// </summary>
    public void Decode()
    {
        DecodedData = new float[Length / 2];
        for (int i = 0; i < DecodedData.Length; i++)
        {
            short sample = System.BitConverter.ToInt16(Data, i * 2);
            DecodedData[i] = ((float)sample) / 32767;
        }
    }
}

public class SteamVoiceChatPeer : MonoBehaviour
{
    public CSteamID SteamID;

    /// <summary>
    /// This many queued packets are needed before playback starts, or resumes after the queue has
    /// run dry.
    /// </summary>
    public static int PacketBuffer = 5;

    public SortedList<ulong, VoiceChatPacket> PacketQueue = new SortedList<ulong, VoiceChatPacket>();
    public bool Buffering = true;

    private AudioSource m_audioSource;
    private int m_streamPosition;
    private VoiceChatPacket m_currentlyPlayingPacket;
    private int m_currentlyPlayingPacketSampleIndex;
    private ulong m_lastPlayedPacketId;

    void Start()
    {
        m_audioSource = GetComponentInChildren<AudioSource>(true);
        m_audioSource.loop = true;
        // The clip is 110250 samples at 11025 Hz, which is ten seconds of mono audio. Because it
        // streams, Unity pulls samples through OnAudioRead, and the rate matches the 11025 Hz that
        // voiceChat asks DecompressVoice for.
        m_audioSource.clip = AudioClip.Create("VoiceChat", 44100 * 5 / 2, 1, 44100 / 4, true, OnAudioRead, OnAudioSetPosition);
        m_audioSource.Play();
    }

    void Update()
    {
        if (Buffering)
        {
            // The flag is only cleared here; GrabNextPacket sets it back to true when the queue
            // empties.
            Buffering = PacketQueue.Count < PacketBuffer;
        }
    }

    void OnAudioRead(float[] data)
    {
        if (Buffering)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = 0;
                m_streamPosition++;
            }
        }
        else
        {
            if (m_currentlyPlayingPacket == null)
            {
                GrabNextPacket();
            }

            for (int i = 0; i < data.Length; i++)
            {
                float sample = 0;

                if (m_currentlyPlayingPacket != null)
                {
                    sample = m_currentlyPlayingPacket.DecodedData[m_currentlyPlayingPacketSampleIndex];
                    m_currentlyPlayingPacketSampleIndex++;
                    m_lastPlayedPacketId = m_currentlyPlayingPacket.PacketId;
                    // If the queue is empty, GrabNextPacket nulls the packet, so the rest of this
                    // buffer is filled with zeros.
                    if (m_currentlyPlayingPacketSampleIndex >= m_currentlyPlayingPacket.DecodedData.Length)
                    {
                        // we are done with this packet. Goto the next one before the next sample
                        GrabNextPacket();
                    }
                }

                data[i] = sample;
                m_streamPosition++;
            }
        }
    }

    void OnAudioSetPosition(int newPosition)
    {
        m_streamPosition = newPosition;
    }

    void GrabNextPacket()
    {
        lock (PacketQueue)
        {
        if (PacketQueue.Count > 0)
        {
            // SortedList keeps its keys ascending, so the first entry is the lowest packet id,
            // which restores send order when packets arrive out of order.
            KeyValuePair<ulong, VoiceChatPacket> kvp = PacketQueue.First();
            VoiceChatPacket pkt = kvp.Value;
            if (pkt != null)
            {
                m_currentlyPlayingPacket = pkt;
                PacketQueue.Remove(m_currentlyPlayingPacket.PacketId);
            }
        }
        else
        {
            m_currentlyPlayingPacket = null;
            Buffering = true;
        }
        }

        // The index is reset on every call, so a newly taken packet starts from its first sample.
        m_currentlyPlayingPacketSampleIndex = 0;
    }


    public void OnNewSample(VoiceChatPacket newPacket)
    {
        // do some insane checking here
        lock (PacketQueue)
        {
        if (PacketQueue.ContainsKey(newPacket.PacketId))
        {
            Debug.LogError("already have packet " + newPacket.PacketId + ". aborting");
            return;
        }

        // Drops any packet older than the last one played, and a repeat of the one playing now.
        // For example, after 12 has played, an arriving 11 is ignored.
        if (m_lastPlayedPacketId > newPacket.PacketId || (m_currentlyPlayingPacket != null && m_currentlyPlayingPacket.PacketId == newPacket.PacketId))
        {
            Debug.Log("throwing out old packet " + newPacket.PacketId);
            return;
        }
        // Silence packets are never queued, so playback goes straight on to the next voiced
        // packet.
        if (newPacket.IsSilence)
        {
            return;
        }

        newPacket.Decode();

        PacketQueue.Add(newPacket.PacketId, newPacket);
        }
    }
}
