// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// GameObject: components, activation, tags and layers, messages, finds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfRaw = true;
		internal bool dontDestroy;
		Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = Engine.BuildingAsset;
			_transform = new Transform();
			AttachComponent(_transform);
			Engine.Register(this);
			foreach (var type in components) AddComponent(type);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is stored as the tag in this stub, while Unity throws when a tag that is not
		/// defined in its tag manager is assigned.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is stored as the layer here, while Unity accepts only layers 0 to 31 and logs an
		/// error for any other value.
		/// </summary>
		public int layer { get; set; }

		internal void AttachComponent(Component c)
		{
			c.gameObjectRaw = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			var c = (Component)Activator.CreateInstance(componentType, true);
			Cloner.EngineSerializedDefaults(c);
			AttachComponent(c);
			Engine.ComponentAdded(c);
			return c;
		}

		// Components
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && IsAlive(c)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => IsAlive(c) && (c.GetType().Name == type || c.GetType().FullName == type));
		}
		public Component[] GetComponents(Type type) { return (Component[])ToArray<Component>(components.Where(c => type.IsInstanceOfType(c) && IsAlive(c)), ComponentType(type)); }
		public T[] GetComponents<T>() { return (T[])(object)ToArray<T>(components.Where(c => c is T && IsAlive(c)), typeof(T)); }

		public Component GetComponentInChildren(Type type, bool includeInactive) { return Tree(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return (Component[])ToArray<Component>(Tree(includeInactive).SelectMany(g => g.GetComponents(type)), ComponentType(type)); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return (T[])(object)ToArray<T>(Tree(includeInactive).SelectMany(g => g.GetComponents(typeof(T))), typeof(T)); }

		// Arrays have the runtime element type asked for, as the engine gives them.
		static Type ComponentType(Type type) { return typeof(Component).IsAssignableFrom(type) ? type : typeof(Component); }

		static Array ToArray<T>(IEnumerable<Component> items, Type type)
		{
			var list = items.ToList();
			var arr = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
			return arr;
		}

		internal IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform child in transform)
				foreach (var g in child.gameObject.Tree(includeInactive)) yield return g;
		}

		// Activation
		public bool activeSelf { get { return activeSelfRaw; } }
		public bool activeInHierarchy { get { return activeSelfRaw && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (activeSelfRaw == value) return;
			var before = Tree(true).Where(g => g.activeInHierarchy).ToList();
			activeSelfRaw = value;
			if (value) Engine.Activated(this);
			else Engine.Deactivated(before);
		}
		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in transform) child.gameObject.SetActiveRecursively(state);
			SetActive(state);
		}

		// Messages
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour && IsAlive(c)) received |= Engine.Call(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Legacy shortcuts
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		// Finds (active scene objects)
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var parts = name.Trim('/').Split('/');
				foreach (var root in Engine.Roots().Where(g => g.activeInHierarchy && g.name == parts[0]))
				{
					var t = root.transform.Find(string.Join("/", parts.Skip(1)));
					if (parts.Length == 1) return root;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
	}
}
