// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// The frame runner: lifecycle messages by reflection, coroutines, Invoke, destroys and level loads.
// The host (the program's start) registers levels and runs frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float waitUntil;
		internal int readyFrame;
		internal bool done;
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Unity's isDone turns true only when the operation has finished; here it is always true.
		/// A coroutine that yields an AsyncOperation is therefore ready at the next coroutine pass,
		/// which can come later in the same frame if it yielded from Update.
		/// </summary>
		public bool isDone { get { return true; } }
	}

	public static class Engine
	{
		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<GameObject> _assets = new List<GameObject>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<Invocation> _invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> _destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, Action>> _levels = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
		static List<Component> _deferred;
		static int _deferDepth;
		static int _pendingLevel = -1;

		internal static bool BuildingAsset;

		public static IList<KeyValuePair<string, Action>> Levels { get { return _levels; } }

		/// Registers a level: its builder creates the scene's objects with their field values.
		public static void RegisterLevel(string name, Action build) { _levels.Add(new KeyValuePair<string, Action>(name, build)); }

		/// Back to a blank engine: every object destroyed, no levels, time at zero.
		public static void Reset()
		{
			foreach (var go in _objects.ToList()) if (go.transform.parent == null) DestroyNow(go);
			_objects.Clear(); _assets.Clear(); _coroutines.Clear(); _invokes.Clear(); _destroys.Clear(); _levels.Clear();
			_pendingLevel = -1;
			Resources.Clear();
			Input.Clear();
			InputFeed.SetScreen(960, 640, 326f);
			Time.Reset();
			Application.loadedLevel = -1;
			Application.loadedLevelName = "";
		}

		// Objects
		internal static void Register(GameObject go) { (go.isAsset ? _assets : _objects).Add(go); }
		internal static IEnumerable<GameObject> Live() { return _objects.Where(Object.IsAlive).ToList(); }
		internal static IEnumerable<GameObject> Roots() { return Live().Where(g => g.transform.parent == null); }
		internal static IEnumerable<GameObject> All() { return _objects.Concat(_assets).Where(Object.IsAlive).ToList(); }

		internal static Object[] Find(Type type, bool includeInactiveAndAssets)
		{
			var gos = includeInactiveAndAssets ? All() : Live().Where(g => g.activeInHierarchy);
			IEnumerable<Object> found = type.IsAssignableFrom(typeof(GameObject))
				? gos.Cast<Object>()
				: gos.SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && Object.IsAlive(c)).Cast<Object>();
			if (includeInactiveAndAssets) found = found.Concat(Resources.Loaded().Where(type.IsInstanceOfType));
			var list = found.Where(type.IsInstanceOfType).Distinct().ToList();
			var arr = (Object[])Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) arr[i] = list[i];
			return arr;
		}

		// Lifecycle
		/// While the returned scope is open, Awake/OnEnable wait, as they do while a scene or prefab is read.
		public static IDisposable Deferred() { return new DeferScope(); }

		sealed class DeferScope : IDisposable
		{
			public DeferScope() { if (_deferDepth++ == 0) _deferred = new List<Component>(); }
			public void Dispose()
			{
				if (--_deferDepth > 0) return;
				var list = _deferred;
				_deferred = null;
				foreach (var c in list) Wake(c);
			}
		}

		/// Builds an asset (a prefab's tree): its objects get no messages until they are instantiated.
		public static GameObject BuildAsset(Func<GameObject> build)
		{
			bool was = BuildingAsset;
			BuildingAsset = true;
			try { using (Deferred()) return build(); }
			finally { BuildingAsset = was; }
		}

		internal static void ComponentAdded(Component c)
		{
			if (_deferred != null) _deferred.Add(c);
			else Wake(c);
		}

		static void Wake(Component c)
		{
			if (!Object.IsAlive(c) || c.gameObject.isAsset || !c.gameObject.activeInHierarchy) return;
			if (_deferred != null) { if (!_deferred.Contains(c)) _deferred.Add(c); return; }
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake", null);
			}
			Enable(c);
		}

		static void Enable(Component c)
		{
			if (c.onEnableCalled || !c.IsRunning) return;
			c.onEnableCalled = true;
			c.EngineEnable();
			Call(c, "OnEnable", null);
		}

		static void Disable(Component c)
		{
			if (!c.onEnableCalled) return;
			c.onEnableCalled = false;
			c.EngineDisable();
			Call(c, "OnDisable", null);
		}

		internal static void Activated(GameObject go)
		{
			foreach (var g in go.Tree(false).ToList())
				foreach (var c in g.components.ToList()) Wake(c);
		}

		internal static void Deactivated(List<GameObject> wereActive)
		{
			foreach (var g in wereActive)
			{
				if (g.activeInHierarchy) continue;
				foreach (var c in g.components.ToList())
				{
					Disable(c);
					var mb = c as MonoBehaviour;
					if (mb != null) StopCoroutines(mb, co => true);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.enabledRaw) Wake(b);
			else Disable(b);
		}

		// Messages by reflection on the runtime type: private and `new`-hidden ones included.
		static MethodInfo Method(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (_methods.TryGetValue(key, out m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			_methods[key] = m;
			return m;
		}

		internal static bool HasMethod(object target, string name) { return Method(target.GetType(), name) != null; }

		internal static bool Call(object target, string name, object arg)
		{
			var m = Method(target.GetType(), name);
			if (m == null) return false;
			Invoke(target, m, arg);
			return true;
		}

		static object Invoke(object target, MethodInfo m, object arg)
		{
			try
			{
				var result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator && target is MonoBehaviour && m.ReturnType == typeof(IEnumerator) && IsMessage(m.Name))
					StartCoroutine((MonoBehaviour)target, (IEnumerator)result);
				return result;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		/// <summary>
		/// Only these three messages start the IEnumerator they return as a coroutine in this stub.
		/// Unity also runs other event functions, such as OnMouseDown or OnTriggerEnter2D, as
		/// coroutines when they return IEnumerator.
		/// </summary>
		static bool IsMessage(string name) { return name == "Start" || name == "OnLevelWasLoaded" || name == "OnCollisionEnter2D"; }

		/// Sends a message to every running behaviour (OnApplicationPause, OnApplicationQuit ...).
		public static void Broadcast(string name, object arg)
		{
			foreach (var c in Running<MonoBehaviour>()) Call(c, name, arg);
		}

		static List<T> Running<T>() where T : Component
		{
			return _objects.Where(g => Object.IsAlive(g) && g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().Where(c => c.IsRunning).ToList();
		}

		// Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var co in _coroutines.Where(c => ReferenceEquals(c.owner, owner) && which(c)).ToList()) Finish(co);
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			co.stack.Clear();
			_coroutines.Remove(co);
		}

		static void Step(Coroutine co)
		{
			co.waitingOn = null;
			while (!co.done)
			{
				if (!Object.IsAlive(co.owner)) { Finish(co); return; }
				var top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(co); return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co); return; }
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator && !(y is Coroutine)) { co.stack.Push((IEnumerator)y); continue; }
				co.waitingOn = y;
				co.readyFrame = Time.frameCount + 1;
				var wait = y as WaitForSeconds;
				if (wait != null) co.waitUntil = Time.time + wait.seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, Type phase)
		{
			var y = co.waitingOn;
			if (phase == typeof(WaitForEndOfFrame) || phase == typeof(WaitForFixedUpdate)) return y != null && y.GetType() == phase;
			if (y is WaitForEndOfFrame || y is WaitForFixedUpdate) return false;
			if (y is WaitForSeconds) return Time.time >= co.waitUntil;
			if (y is Coroutine) return ((Coroutine)y).done;
			if (y != null)
			{
				var isDone = y.GetType().GetProperty("isDone");
				if (isDone != null && isDone.PropertyType == typeof(bool)) return (bool)isDone.GetValue(y);
			}
			return Time.frameCount >= co.readyFrame;
		}

		static void ResumeCoroutines(Type phase)
		{
			foreach (var co in _coroutines.ToList())
				if (!co.done && Ready(co, phase))
				{
					if (!co.owner.gameObject.activeInHierarchy) continue;
					Step(co);
				}
		}

		// Invoke
		sealed class Invocation
		{
			public MonoBehaviour target; public string name; public float due, repeat;
		}

		internal static void AddInvoke(MonoBehaviour target, string name, float time, float repeat)
		{
			_invokes.Add(new Invocation { target = target, name = name, due = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour target, string name)
		{
			_invokes.RemoveAll(i => ReferenceEquals(i.target, target) && (name == null || i.name == name));
		}

		static void RunInvokes()
		{
			foreach (var i in _invokes.Where(i => Time.time >= i.due).OrderBy(i => i.due).ToList())
			{
				if (!_invokes.Contains(i)) continue;
				if (!Object.IsAlive(i.target)) { _invokes.Remove(i); continue; }
				if (i.repeat > 0f) i.due += i.repeat; else _invokes.Remove(i);
				Call(i.target, i.name, null);
			}
		}

		// Destroy
		internal static void ScheduleDestroy(Object obj, float delay) { _destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj)) return;
			var go = obj as GameObject;
			var comp = obj as Component;
			if (go != null)
			{
				var tree = go.Tree(true).ToList();
				var wereActive = tree.Where(g => g.activeInHierarchy).ToList();
				foreach (var g in tree)
					foreach (var c in g.components.ToList())
						if (wereActive.Contains(g)) Disable(c);
				foreach (var g in tree)
					foreach (var c in g.components.ToList()) Destroyed(c, wereActive.Contains(g));
				foreach (var g in tree) { g.destroyed = true; _objects.Remove(g); _assets.Remove(g); }
				go.transform.AttachRaw(null);
			}
			else if (comp != null)
			{
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				Disable(comp);
				Destroyed(comp, comp.gameObject.activeInHierarchy);
				comp.gameObject.components.Remove(comp);
			}
			else obj.destroyed = true;
		}

		static void Destroyed(Component c, bool wasActive)
		{
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopCoroutines(mb, co => true);
				CancelInvoke(mb, null);
			}
			if (c.awoken && wasActive) Call(c, "OnDestroy", null);
			c.destroyed = true;
		}

		static void RunDestroys(bool all)
		{
			foreach (var d in _destroys.Where(d => all || Time.time >= d.Value).ToList())
			{
				_destroys.Remove(d);
				DestroyNow(d.Key);
			}
		}

		// Levels
		internal static void RequestLevel(int index)
		{
			if (index < 0 || index >= _levels.Count) { Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings."); return; }
			_pendingLevel = index;
		}

		internal static int LevelIndex(string name) { return _levels.FindIndex(l => l.Key == name); }

		/// Loads a level at once (the program's start does this for the first level).
		public static void LoadLevel(int index)
		{
			_pendingLevel = -1;
			bool first = Application.loadedLevel < 0;
			foreach (var go in Roots().Where(g => !g.dontDestroy).ToList()) DestroyNow(go);
			_destroys.RemoveAll(d => !Object.IsAlive(d.Key));
			Application.loadedLevel = index;
			Application.loadedLevelName = _levels[index].Key;
			Time.LevelLoaded();
			using (Deferred()) _levels[index].Value();
			if (!first) Broadcast("OnLevelWasLoaded", index);
		}

		// Frames
		static void RunStarts()
		{
			for (int round = 0; round < 8; round++)
			{
				var pending = Running<MonoBehaviour>().Where(b => !b.started).ToList();
				if (pending.Count == 0) return;
				foreach (var b in pending)
				{
					if (b.started || !b.IsRunning) continue;
					b.started = true;
					Call(b, "Start", null);
				}
			}
		}

		static void Each(string message)
		{
			bool gui = message == "OnGUI";
			foreach (var b in Running<MonoBehaviour>())
				if (b.IsRunning && (b.started || gui) && (!gui || HasMethod(b, message)))
				{
					if (gui) GuiFeed.BeginCall(b);
					Call(b, message, null);
				}
		}

		/// Runs one frame of dt unscaled seconds.
		public static void Step(float dt)
		{
			Time.BeginFrame(dt);
			while (Time.NextFixedStep())
			{
				RunStarts();
				Each("FixedUpdate");
				foreach (var c in Running<Component>()) c.EngineFixedUpdate();
				ResumeCoroutines(typeof(WaitForFixedUpdate));
			}
			Time.EndFixedSteps();
			RunStarts();
			Each("Update");
			foreach (var c in Running<Component>()) c.EngineUpdate();
			RunInvokes();
			ResumeCoroutines(null);
			Each("LateUpdate");
			GuiFeed.BeginFrame();
			// OnGUI runs once per frame here, while Unity calls it several times a frame, once for
			// each GUI event such as layout and repaint.
			Each("OnGUI");
			GuiFeed.EndFrame();
			ResumeCoroutines(typeof(WaitForEndOfFrame));
			RunDestroys(false);
			Input.EndFrame();
			if (_pendingLevel >= 0) LoadLevel(_pendingLevel);
		}

		/// Runs frames of 1/60 s.
		public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(1f / 60f); }

		/// Runs frames until the condition holds or the frames run out; says whether it held.
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Step(1f / 60f);
			}
			return condition();
		}
	}
}
