// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Legacy Animation: clips by name with AnimationStates whose time advances by speed x deltaTime each frame
// and that stop, loop or clamp by their wrap mode. Curves are kept for the clip length only; nothing is
// sampled onto objects. Animator keeps its parameters.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1,
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public sealed class AnimationClip : Object
	{
		float _length;

		// The clip ends at its last key.
		public float length { get { return _length; } }
		public WrapMode wrapMode { get; set; }

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (curve == null) return;
			for (int i = 0; i < curve.length; i++) if (curve[i].time > _length) _length = curve[i].time;
		}
	}

	public sealed class AnimationState
	{
		internal Animation owner;
		bool _enabled;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			this.owner = owner;
			this.clip = clip;
			this.name = name;
			speed = 1f;
			weight = 0f;
			wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		internal AnimationState Copy(Animation newOwner)
		{
			var copy = (AnimationState)MemberwiseClone();
			copy.owner = newOwner;
			return copy;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float time { get; set; }
		public float speed { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		internal WrapMode EffectiveWrapMode()
		{
			if (wrapMode != WrapMode.Default) return wrapMode;
			return owner != null ? owner.wrapMode : WrapMode.Default;
		}

		// One frame of play: time moves by speed x dt; a Once clip that runs past its end stops and rewinds.
		internal void Advance(float dt)
		{
			if (!_enabled) return;
			time += speed * dt;
			var mode = EffectiveWrapMode();
			if (mode == WrapMode.Default || mode == WrapMode.Once)
			{
				if ((speed > 0f && time >= length) || (speed < 0f && time <= 0f))
				{
					_enabled = false;
					time = 0f;
					weight = 0f;
				}
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		AnimationClip _clip;
		List<AnimationState> _states = new List<AnimationState>();

		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		// The default clip; setting one also makes a state for it, as the engine's clip list would have.
		public AnimationClip clip
		{
			get { return _clip; }
			set
			{
				_clip = value;
				if (value != null && Find(value.name) == null) AddClip(value, value.name);
			}
		}

		public AnimationState this[string name] { get { return Find(name); } }

		public bool isPlaying
		{
			get
			{
				for (int i = 0; i < _states.Count; i++) if (_states[i].enabled) return true;
				return false;
			}
		}

		AnimationState Find(string name)
		{
			for (int i = 0; i < _states.Count; i++) if (_states[i].name == name) return _states[i];
			return null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			var existing = Find(newName);
			if (existing != null) _states.Remove(existing);
			_states.Add(new AnimationState(this, clip, newName));
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }

		public bool Play(PlayMode mode)
		{
			if (_clip == null) return false;
			return Play(_clip.name, mode);
		}

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		// Other states stop (and rewind); a state already playing goes on from where it is.
		public bool Play(string animation, PlayMode mode)
		{
			var state = Find(animation);
			if (state == null)
			{
				Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + animation + "' to this animation.");
				return false;
			}
			for (int i = 0; i < _states.Count; i++)
			{
				var other = _states[i];
				if (other == state) continue;
				if (mode == PlayMode.StopAll || other.layer == state.layer) StopState(other);
			}
			state.enabled = true;
			state.weight = 1f;
			return true;
		}

		static void StopState(AnimationState state)
		{
			state.enabled = false;
			state.time = 0f;
			state.weight = 0f;
		}

		public void Stop()
		{
			for (int i = 0; i < _states.Count; i++) StopState(_states[i]);
		}

		public bool IsPlaying(string name)
		{
			var state = Find(name);
			return state != null && state.enabled;
		}

		public IEnumerator GetEnumerator() { return new List<AnimationState>(_states).GetEnumerator(); }

		internal override void EngineUpdate()
		{
			float dt = Time.deltaTime;
			var states = _states.ToArray();
			for (int i = 0; i < states.Length; i++) states[i].Advance(dt);
		}

		internal override void EngineEnable()
		{
			if (playAutomatically && _clip != null && !isPlaying) Play();
		}

		internal override void EngineCloned()
		{
			base.EngineCloned();
			var copies = new List<AnimationState>(_states.Count);
			for (int i = 0; i < _states.Count; i++) copies.Add(_states[i].Copy(this));
			_states = copies;
		}
	}

	// Mecanim controller: no state machine runs here; parameters are stored and read back.
	public sealed class Animator : Behaviour
	{
		Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		Dictionary<string, float> _floats = new Dictionary<string, float>();
		Dictionary<string, int> _ints = new Dictionary<string, int>();
		HashSet<string> _triggers = new HashSet<string>();

		public void SetBool(string name, bool value) { _bools[name] = value; }

		public void SetFloat(string name, float value) { _floats[name] = value; }

		// A trigger stays set until a transition would use it; none run here, so until ResetTrigger.
		public void SetTrigger(string name) { _triggers.Add(name); }

		internal override void EngineCloned()
		{
			base.EngineCloned();
			_bools = new Dictionary<string, bool>(_bools);
			_floats = new Dictionary<string, float>(_floats);
			_ints = new Dictionary<string, int>(_ints);
			_triggers = new HashSet<string>(_triggers);
		}
	}
}
