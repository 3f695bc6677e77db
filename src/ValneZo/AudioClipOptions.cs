/*
 * Holds settings for loading an audio clip: 3D flag, streaming flag and AudioType. The
 * parameterless constructor gives non-3D, non-streamed and AudioType.UNKNOWN.
 */
using UnityEngine;

namespace ValneZo
{
	public class AudioClipOptions
	{
		private AudioType _audioType;

		public AudioClipOptions() : this(false, false, AudioType.UNKNOWN) { }

		public AudioClipOptions(bool isThreeD, bool isStream = false, AudioType audioType = AudioType.UNKNOWN)
		{
			this.isThreeD = isThreeD;
			this.isStream = isStream;
			this.audioType = audioType;
		}

		public bool isThreeD { get; set; }
		public bool isStream { get; set; }
		public AudioType audioType 
		{
			get { return _audioType; }
			set { _audioType = value; }
		}
	}
}
