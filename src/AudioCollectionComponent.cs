/*
 * Maps names to collection entries and plays a chosen clip through VoiceAudioManager. It returns
 * the clip's length so a caller can wait for playback to end.
 */
using UnityEngine;

/* 
 * AudioCollection Component. Attach to game objects that need to play sounds
 *  
 */
[RequireComponent(typeof(AudioSource))]
public class AudioCollectionComponent : MonoBehaviour
{
	[System.Serializable]
	public class NameClipMap
	{
        public string name = "NA";

		public AudioCollectionEntry audio;
	}
	
    [HideInInspector]
	public string audioCollectionGUID = string.Empty;
	public System.Collections.Generic.List<NameClipMap> namedClips = new System.Collections.Generic.List<NameClipMap>();
	
	public float Play( string __clipName )
	{
		// Defaults to not stopping whatever is already playing.
		return Play( __clipName, false );
	}

	public float Play( string __clipName, bool __stopCurrent  )
	{
		// Linear scan; the first entry whose name matches wins. It returns the clip length in
		// seconds, or 0 when no name matches.
		for (int index=0; index<namedClips.Count; index++)
		{
			if ( namedClips[index].name == __clipName )
			{
				AudioClip _targetClip = namedClips[index].audio.audioClip;
                VoiceAudioManager.PlayVoice( _targetClip, __stopCurrent );
				return _targetClip.length;
			}
		}
		return 0f;
	}
}
