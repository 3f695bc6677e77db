/*
 * Base class for a per-type singleton that is created when missing. When no reference is held, the
 * Instance getter adopts the first scene object of type T and destroys the GameObjects of the
 * others. Only if none was found does it create one through Support.CreateObject. OnDestroy and
 * OnApplicationQuit clear the reference when it is this object.
 */
using UnityEngine;

/// <summary>
/// Use for any class that inherits from MonoBehaviour and should only exist as one instance, a singleton.
/// </summary>
/// <example>
/// Should define the class like:
/// <code>
/// public class GameManager : SingletonSpawnBehaviour<GameManager> {
/// }
/// </code>
/// </example>
public class SingletonSpawnBehaviour<T> : DebugMonoBehaviour where T : Component 
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (IsInstanced == false)
			{
				DestroyExtraInstances();
				Instantiate();
			}
			return instance;
		}
	}

	private static void DestroyExtraInstances()
	{
		T[] objs = FindObjectsOfType(typeof(T)) as T[];
		if (objs != null && objs.Length > 0)
		{
			instance = objs[0];
			DestroyExtraInstances(objs);
		}
	}

	protected static void DestroyExtraInstances(T[] instances)
	{
		for (int i = 0; i < instances.Length; i++)
		{
			var singleton = instances[i];
			if (IsCurrentInstance(singleton) == false)
			{
				Destroy(singleton.gameObject);
			}
		}
	}

	/// <summary>
	/// When no instance is held, reading Instance here adopts or creates one, so this check can
	/// spawn an object.
	/// </summary>
	protected static bool IsCurrentInstance(T current)
	{
		if (IsInstanced == true)
		{
			return current == instance;
		}
		else
		{
			return current == Instance;
		}
	}

	/// <summary>
	/// Does nothing until an instance is held; after that it destroys every other scene object of
	/// type T.
	/// </summary>
	protected static void CleanInstances()
	{
		if (instance != null)
		{
			DestroyExtraInstances(FindObjectsOfType(typeof (T)) as T[]);
		}
	}

	public static void Instantiate()
	{
		if (IsInstanced == false)
		{
			instance = CreateSingletonInstance();
		}
	}

	public static bool IsInstanced
	{
		get
		{
			return instance != null;
		}
	}

	public static T CreateSingletonInstance()
	{
		return Support.CreateObject<T>();
	}

	public virtual void OnDestroy()
	{
		ResetInstance();
	}

	public virtual void OnApplicationQuit()
	{
		ResetInstance();
	}

	protected void ResetInstance()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
