/*
 * Wraps one AudioSource with playback helpers and a list of effect entries. Silence fades the
 * source's volume to zero in a coroutine, then stops it and clears its clip.
 */
using UnityEngine;
using ValneZo;

[System.Serializable]
public class AudioEffectsGroup
{
	public AudioSource source;
	
	public	bool					isLoopAudio;	
	public	string					audioEvent = string.Empty;
	public	bool					isUse = true;
	public System.Collections.Generic.List<AudioCollectionEntry> effectClips = new System.Collections.Generic.List<AudioCollectionEntry>();	

	public void PlayOneShot( AudioClip audioClip, float volume )
	{
		source.PlayOneShot( audioClip, volume );
	}

	public bool isPlaying {
		get {
			return source.isPlaying;
		}
	}

	public AudioClip currentClip {
		get {
			return source.clip;
		}
	}

	/// <summary>
	/// Replaces the source's clip and volume, so it cuts off the current clip, unlike PlayOneShot,
	/// which plays on top.
	/// </summary>
	public void Play( AudioClip audioClip, float volume )
	{
		source.clip = audioClip;
		source.volume = volume;
		source.Play();
	}

	/// <summary>
	/// The caller's MonoBehaviour is needed because this plain class cannot start coroutines
	/// itself; the fade begins at the current volume.
	/// </summary>
	public void Silence( MonoBehaviour behaviour, float overSeconds )
	{
		behaviour.StartCoroutine(ValneZo.TweenUtility.TweenAudioVolume(source, source.volume, 0.0f, overSeconds, ValneZo.TweenType.Lerp, TurnOff));
	}


	void TurnOff(AudioSource audio){
		audio.Stop();
		audio.clip = null;
	}
}
