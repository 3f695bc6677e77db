// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Object: names, fake null once destroyed, Instantiate (deep clone with references re-pointed), Destroy, finds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public enum Space { World = 0, Self = 1 }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	/// <summary>
	/// The line counts passed in are ignored here, while Unity keeps them in the attribute's
	/// minLines and maxLines fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		/// <summary>
		/// Only the one-type constructor exists here, so m_Type1 and m_Type2 always stay null,
		/// while Unity also has constructors taking two or three required types.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public class Object
	{
		static int _nextId = 1;
		readonly int _id = _nextId++;
		string _name = "";
		internal bool destroyed;
		internal bool isAsset;

		public string name { get { return NameGet(); } set { NameSet(value); } }
		internal virtual string NameGet() { return _name; }
		internal virtual void NameSet(string value) { _name = value; }
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return _id; }
		public override int GetHashCode() { return _id; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null)) return b.destroyed;
			if (ReferenceEquals(b, null)) return a.destroyed;
			return false;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return IsAlive(o); }

		// Clone of a plain asset (Material, Mesh ...): fields copied, then the type may deep-copy what it owns.
		internal virtual Object EngineClone()
		{
			var copy = (Object)MemberwiseClone();
			copy.destroyed = false;
			copy.isAsset = false;
			typeof(Object).GetField("_id", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(copy, _nextId++);
			copy.EngineCloned();
			return copy;
		}
		internal virtual void EngineCloned() { }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (IsAlive(obj)) Engine.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject.dontDestroy = true;
		}

		// Active scene objects only, as the engine does; the array has the runtime element type asked for.
		public static Object[] FindObjectsOfType(Type type) { return Engine.Find(type, false); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])Engine.Find(typeof(T), false); }
		public static Object FindObjectOfType(Type type) { var all = Engine.Find(type, false); return all.Length > 0 ? all[0] : null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
	}

	// Deep clone of GameObject trees: serialized fields copied, references inside the tree re-pointed.
	static class Cloner
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			// A plain asset is copied with its name unchanged in this stub, while Unity appends
			// "(Clone)" to the name of every instantiated object, not only GameObjects.
			if (sourceGo == null) return original.EngineClone();

			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var created = new List<GameObject>();
			GameObject root;
			using (Engine.Deferred())
			{
				root = CloneTree(sourceGo, null, map, created);
				foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				root.name = sourceGo.name + "(Clone)";
				if (position.HasValue) root.transform.position = position.Value;
				if (rotation.HasValue) root.transform.rotation = rotation.Value;
			}
			return original is GameObject ? (Object)root : map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> created)
		{
			var go = new GameObject(source.name);
			map[source] = go;
			go.tag = source.tag;
			go.layer = source.layer;
			go.hideFlags = source.hideFlags;
			go.activeSelfRaw = source.activeSelf;
			var st = source.transform;
			var t = go.transform;
			map[st] = t;
			if (parent != null) t.AttachRaw(parent);
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (var c in source.components)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				map[c] = copy;
				go.AttachComponent(copy);
				Engine.ComponentAdded(copy);
			}
			created.Add(go);
			foreach (Transform child in st) CloneTree(child.gameObject, t, map, created);
			return go;
		}

		// The serializer's defaults for a new component or asset: serialized arrays and lists left null start empty,
		// and fields of a [Serializable] class type left null start constructed (their own fields likewise).
		internal static void EngineSerializedDefaults(object target, int depth = 0)
		{
			// Nesting of constructed class fields stops past depth 7 here, while Unity's
			// serializer allows up to 10 levels.
			if (depth > 7) return;
			for (var t = target.GetType(); t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f) || f.GetValue(target) != null) continue;
					var type = f.FieldType;
					object value = null;
					if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
					else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(type);
					else if (!type.IsValueType && type != typeof(string) && !typeof(Object).IsAssignableFrom(type)
						&& type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					{
						value = Activator.CreateInstance(type, true);
						EngineSerializedDefaults(value, depth + 1);
					}
					if (value != null) f.SetValue(target, value);
				}
		}

		static readonly Dictionary<Type, FieldInfo[]> _fieldCache = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] fields;
			if (_fieldCache.TryGetValue(type, out fields)) return fields;
			var list = new List<FieldInfo>();
			bool engineType = type.Assembly == typeof(Object).Assembly;
			for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(MonoBehaviour)) continue;
					if (engineType || IsSerialized(f)) list.Add(f);
				}
			fields = list.ToArray();
			_fieldCache[type] = fields;
			return fields;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			// Nested collections such as int[][] or List<List<int>> count as serializable here,
			// because the check only recurses on the element type, while Unity's serializer skips
			// them.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType) return t.Assembly == typeof(Object).Assembly || t.IsSerializable;
			return t.IsSerializable && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (var f in FieldsOf(from.GetType()))
			{
				bool engine = from.GetType().Assembly == typeof(Object).Assembly;
				f.SetValue(to, engine ? Remap(f.GetValue(from), map) : CopyValue(f.GetValue(from), map));
			}
			var comp = to as Component;
			if (comp != null) comp.EngineCloned();
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			var o = value as Object;
			Object mapped;
			if (o != null && map.TryGetValue(o, out mapped)) return mapped;
			return value;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object) return Remap(value, map);
			var type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string) return value;
			if (type.IsArray)
			{
				var src = (Array)value;
				var arr = Array.CreateInstance(type.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), map), i);
				return arr;
			}
			if (value is IList && type.IsGenericType)
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value) list.Add(CopyValue(item, map));
				return list;
			}
			if (type.IsValueType && type.Assembly == typeof(Object).Assembly) return value;
			if (!type.IsSerializable) return value;
			object copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(value), map));
			return copy;
		}
	}
}
