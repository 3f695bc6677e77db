/*
 * Base class that keeps one static reference per type T to a scene object of that type. Instance
 * looks it up on demand with FindObjectsOfType and keeps the first match. Awake runs the same
 * lookup. OnDestroy or OnApplicationQuit clears the reference only when it points at the object
 * being destroyed, so a later Instance call searches again.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Use for any class that inherits from MonoBehaviour and should only exist as one instance, a singleton.
/// </summary>
/// <example>
/// Should define the class like:
/// <code>
/// public class GameManager : SingletonMonoBehaviour<GameManager> {
/// }
/// </code>
/// </example>
public class SingletonMonoBehaviour<T> : DebugMonoBehaviour where T : Component 
{
    #region Inspecor Properties

    [SerializeField]
    private bool _isDestroyIfExists = false;
    public bool isDestroyIfExists
    {
        get
        {
            return _isDestroyIfExists;
        }

        set
        {
            _isDestroyIfExists = value;
        }
    }
    #endregion

    /// <summary>
    /// Static in a generic class, so each closed type T has its own field.
    /// </summary>
    private static T instance;

    public static T Instance
    {
        get
        {
            if (IsInstanced == false)
            {
                FindInstance();
            }
            return instance;
        }
    }

    public static bool IsInstanced
    {
        get
        {
            return instance != null;
        }
    }

    private static void FindInstance()
    {
        T[] objs = FindObjectsOfType(typeof (T)) as T[];
        if (IsInstanced == false && objs != null && objs.Length >= 1)
        {
            instance = objs[0];
        }
        // Runs even when instance was already set, so the Awake of a later copy can lead to copies
        // being destroyed. Only the kept instance's isDestroyIfExists flag is read, and when it is
        // true every other found object's GameObject is destroyed.
        if (instance != null && objs != null && objs.Length > 1)
        {
            var singleton = instance as SingletonMonoBehaviour<T>;
            if (singleton != null && singleton.isDestroyIfExists == true)
            {
                var filterList = objs.ToList();
                filterList.Remove(instance);
                for (int i = 0; i < filterList.Count; i++)
                {
                    Destroy(filterList[i].gameObject);
                }
            }
        }
    }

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

	public virtual void Awake()
	{
		FindInstance();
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
