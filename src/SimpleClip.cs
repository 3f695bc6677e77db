/*
 * Serializable pairing of an audio clip with a playback volume, defaulting to 1.
 */
using UnityEngine;


[System.Serializable]
public class SimpleClip
{
	public AudioClip clip;
	public float volume = 1f;
}
