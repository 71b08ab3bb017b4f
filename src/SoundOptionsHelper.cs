/*
 * Singleton exposing an AudioMixer reference assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundOptionsHelper : Singleton<SoundOptionsHelper> {

	public AudioMixer Master;
}
