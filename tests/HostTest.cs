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
		Application.persistentDataPath = DataPath;
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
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
