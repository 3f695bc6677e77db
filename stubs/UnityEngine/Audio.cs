// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Audio is inert: clips know their length, sources keep their state and play time but make no sound.
using System;

namespace UnityEngine
{
	public enum AudioType
	{
		UNKNOWN = 0,
		ACC = 1,
		AIFF = 2,
		IT = 10,
		MOD = 12,
		MPEG = 13,
		OGGVORBIS = 14,
		S3M = 17,
		WAV = 20,
		XM = 21,
		XMA = 22,
		VAG = 23,
		AUDIOQUEUE = 24,
	}

	public sealed class AudioClip : Object
	{
		int _samples;
		int _channels = 1;
		int _frequency = 44100;

		internal AudioClip() { }

		public float length { get { return _frequency > 0 ? (float)_samples / _frequency : 0f; } }
		public int channels { get { return _channels; } }
		public int frequency { get { return _frequency; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			var clip = new AudioClip();
			clip.name = name;
			clip._samples = lengthSamples;
			clip._channels = channels;
			clip._frequency = frequency;
			return clip;
		}

		// A clip from downloaded bytes: a RIFF/WAVE header gives the real length; other formats are not decoded.
		internal static AudioClip EngineFromBytes(byte[] data)
		{
			var clip = new AudioClip();
			if (data == null || data.Length < 12 || data[0] != 'R' || data[1] != 'I' || data[2] != 'F' || data[3] != 'F'
				|| data[8] != 'W' || data[9] != 'A' || data[10] != 'V' || data[11] != 'E')
				return clip;
			int pos = 12, bits = 16;
			while (pos + 8 <= data.Length)
			{
				string id = System.Text.Encoding.ASCII.GetString(data, pos, 4);
				int size = BitConverter.ToInt32(data, pos + 4);
				int body = pos + 8;
				if (id == "fmt " && body + 16 <= data.Length)
				{
					clip._channels = Math.Max(1, (int)BitConverter.ToInt16(data, body + 2));
					clip._frequency = BitConverter.ToInt32(data, body + 4);
					bits = Math.Max(8, (int)BitConverter.ToInt16(data, body + 14));
				}
				else if (id == "data")
				{
					int bytes = Math.Max(0, Math.Min(size, data.Length - body));
					clip._samples = bytes / (clip._channels * (bits / 8));
					break;
				}
				if (size < 0) break;
				pos = body + size + (size & 1);
			}
			return clip;
		}

		internal int EngineByteSize() { return _samples * _channels * 2; }
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip _clip;
		float _volume = 1f;
		bool _playing;
		bool _paused;
		float _time;
		float _delay;
		float _oneShotLeft;

		public AudioClip clip { get { return _clip; } set { _clip = value; } }
		public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		public bool isPlaying { get { return (_playing && !_paused) || _oneShotLeft > 0f; } }

		public void Play()
		{
			if (_clip == null) return;
			if (!_paused || !_playing) _time = 0f;
			_playing = true;
			_paused = false;
			_delay = 0f;
		}

		public void Stop()
		{
			_playing = false;
			_paused = false;
			_time = 0f;
			_delay = 0f;
			_oneShotLeft = 0f;
		}

		/// <summary>
		/// volumeScale is ignored in this stub, while Unity plays the one-shot at the source's
		/// volume scaled by it. Here only the clip's length, divided by the size of the pitch, is
		/// kept, so isPlaying stays true for that long.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			float p = Math.Abs(pitch) > 1e-6f ? Math.Abs(pitch) : 1f;
			_oneShotLeft = Math.Max(_oneShotLeft, clip.length / p);
		}

		// Play time runs on real time (audio ignores Time.timeScale) times the pitch.
		internal override void EngineUpdate()
		{
			float dt = Time.unscaledDeltaTime;
			if (_oneShotLeft > 0f) _oneShotLeft = Math.Max(0f, _oneShotLeft - dt);
			if (!_playing || _paused) return;
			if (_delay > 0f)
			{
				_delay -= dt;
				if (_delay > 0f) return;
				dt = -_delay;
				_delay = 0f;
			}
			float length = _clip != null ? _clip.length : 0f;
			_time += dt * pitch;
			if (_time >= length || _time < 0f)
			{
				if (loop && length > 0f)
				{
					_time %= length;
					if (_time < 0f) _time += length;
				}
				else
				{
					_playing = false;
					_time = 0f;
				}
			}
		}

		internal override void EngineEnable()
		{
			if (playOnAwake && _clip != null) Play();
		}

		internal override void EngineDisable()
		{
			Stop();
		}
	}

	public sealed class AudioListener : Behaviour
	{
		static float _volume = 1f;

		public static float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
	}
}
