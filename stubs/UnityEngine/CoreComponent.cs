// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Component, Behaviour and MonoBehaviour: lookups, enabling, coroutines and Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectRaw;
		internal bool awoken, started, enabledRaw = true, onEnableCalled;

		public GameObject gameObject { get { return gameObjectRaw; } }
		public Transform transform { get { return gameObjectRaw == null ? null : gameObjectRaw.transform; } }
		internal override string NameGet() { return gameObjectRaw == null ? "" : gameObjectRaw.name; }
		internal override void NameSet(string value) { if (gameObjectRaw != null) gameObjectRaw.name = value; }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		/// <summary>
		/// Unity reports an error when the tag is not defined; this stub only compares the two
		/// strings.
		/// </summary>
		public bool CompareTag(string tag) { return gameObject.tag == tag; }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return gameObject.GetComponentsInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

		// Whether the engine runs this component's messages now.
		internal virtual bool IsRunning { get { return Object.IsAlive(this) && gameObjectRaw.activeInHierarchy && !gameObjectRaw.isAsset; } }

		// Hooks for built-in components: per frame, per fixed step, on enable/disable, after a clone.
		internal virtual void EngineUpdate() { }
		internal virtual void EngineFixedUpdate() { }
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }
		internal override void EngineCloned() { }
	}

	public class Behaviour : Component
	{
		public bool enabled
		{
			get { return enabledRaw; }
			set
			{
				if (enabledRaw == value) return;
				enabledRaw = value;
				Engine.EnabledChanged(this);
			}
		}
		internal override bool IsRunning { get { return enabledRaw && base.IsRunning; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Unlike Unity, which calls the new instance's Awake and OnEnable, this stub only fills in
		/// the serialized defaults and sends no message to the instance.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { var o = (ScriptableObject)Activator.CreateInstance(type, true); Cloner.EngineSerializedDefaults(o); return o; }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
}
