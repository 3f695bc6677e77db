using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Each test runs as a fresh start of the program: a blank engine, the game's static state as at
/// launch, and its own persistent data folder.
public abstract class HostTest : IDisposable
{
	static List<Tuple<FieldInfo, object, bool>> _launchStatics;

	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected HostTest()
	{
		Engine.Reset();
		RestoreLaunchStatics();
		Application.DataRoot = DataPath;
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}

	/// Sets a field as the scene or prefab file holds it (private [SerializeField] ones included), as the host's levels do.
	protected static void Set(object target, string name, object value)
	{
		for (var type = target.GetType(); type != null; type = type.BaseType)
		{
			var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (field != null) { field.SetValue(target, value); return; }
		}
		throw new MissingFieldException(target.GetType().Name, name);
	}

	/// A T on a new child of the parent, at its origin.
	protected static T Child<T>(GameObject parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go.AddComponent<T>();
	}

	/// Frames in real time until the condition holds (sockets and downloads answer on other threads).
	protected static bool Until(Func<bool> condition, float seconds = 30f)
	{
		var end = DateTime.UtcNow.AddSeconds(seconds);
		while (!condition())
		{
			if (DateTime.UtcNow > end) return false;
			Engine.Step(1f / 60f);
			System.Threading.Thread.Sleep(2);
		}
		return true;
	}

	protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.001f)
	{
		Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
	}

	/// The mesh a component's object draws.
	protected static Mesh MeshOf(Component c) { return c.GetComponent<MeshFilter>().sharedMesh; }

	/// The text a named object's BitmapText shows.
	protected static string TextOf(string name) { return GameObject.Find(name).GetComponent<BitmapText>().text; }

	/// An input handler's depth.
	protected class Depth : ValneZo.IInputDepth
	{
		public float value;
		public void CacheDepth() { }
		public float depth { get { return value; } }
	}

	/// Static fields of the game hold singletons, flags and registries: put them back as they were at launch.
	static void RestoreLaunchStatics()
	{
		if (_launchStatics == null)
		{
			_launchStatics = new List<Tuple<FieldInfo, object, bool>>();
			foreach (var type in typeof(DialogManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
			{
				try { RuntimeHelpers.RunClassConstructor(type.TypeHandle); } catch (TypeInitializationException) { continue; }
				foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsLiteral && !(f.IsInitOnly && !(f.GetValue(null) is ICollection)))
					{
						var value = f.GetValue(null);
						_launchStatics.Add(Tuple.Create(f, value, value is ICollection && ((ICollection)value).Count == 0));
					}
			}
		}
		foreach (var s in _launchStatics)
		{
			if (s.Item3 && s.Item2 is IList && !((IList)s.Item2).IsFixedSize) ((IList)s.Item2).Clear();
			else if (s.Item3 && s.Item2 is IDictionary) ((IDictionary)s.Item2).Clear();
			if (!s.Item1.IsInitOnly) s.Item1.SetValue(null, s.Item2);
		}
	}
}
