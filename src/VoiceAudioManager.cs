using UnityEngine;

/// <summary>
/// Plays voice clips on one source that lives across levels. A clip asked for while another plays is
/// skipped, unless it stops the current one.
/// </summary>
public class VoiceAudioManager : MonoBehaviour
{
	private static VoiceAudioManager instance;
	private AudioSource source;

	public static void PlayVoice(AudioClip __clip, bool __stopCurrent)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("VoiceAudioManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<VoiceAudioManager>();
			instance.source = go.AddComponent<AudioSource>();
		}
		if (instance.source.isPlaying && !__stopCurrent)
		{
			return;
		}
		instance.source.Stop();
		instance.source.clip = __clip;
		instance.source.Play();
	}
}
