/*
 * Base MonoBehaviour that hides console output behind a per-instance flag, which can be set in the
 * Inspector. Each of the four log kinds has three overloads. The one- and two-argument forms fill
 * in this component and the serialized flag, then delegate to the three-argument form, which
 * prints only when its own flag is true.
 */
using System;
using UnityEngine;

public class DebugMonoBehaviour : MonoBehaviour
{
	[SerializeField]
	private bool _isDebug = false;

	public bool isDebug
	{
		get
		{
			return _isDebug;
		}
		set
		{
			_isDebug = value;
		}
	}

	public void Log(object message)
	{
		Log(message, this, _isDebug);
	}

	public void Log(object message, UnityEngine.Object context)
	{
		Log(message, context, _isDebug);
	}

	/// <summary>
	/// The explicit isDebug argument overrides the serialized flag, so a caller can force output or
	/// silence it whatever the Inspector says.
	/// </summary>
	public void Log(object message, UnityEngine.Object context, bool isDebug)
	{
		if (isDebug)
		{
			LogToConsole<object>(Debug.Log, message, context);
		}
	}

	public void LogWarning(object message)
	{
		LogWarning(message, this, _isDebug);
	}

	public void LogWarning(object message, UnityEngine.Object context)
	{
		LogWarning(message, context, _isDebug);
	}

	public void LogWarning(object message, UnityEngine.Object context, bool isDebug)
	{
		if (isDebug)
		{
			LogToConsole<object>(Debug.LogWarning, message, context);
		}
	}

	public void LogError(object message)
	{
		LogError(message, this, _isDebug);
	}

	public void LogError(object message, UnityEngine.Object context)
	{
		LogError(message, context, _isDebug);
	}

	public void LogError(object message, UnityEngine.Object context, bool isDebug)
	{
		if (isDebug)
		{
			LogToConsole<object>(Debug.LogError, message, context);
		}
	}

	public void LogException(Exception exception)
	{
		LogException(exception, this, _isDebug);
	}

	public void LogException(Exception exception, UnityEngine.Object context)
	{
		LogException(exception, context, _isDebug);
	}

	public void LogException(Exception exception, UnityEngine.Object context, bool isDebug)
	{
		if (isDebug)
		{
			LogToConsole<Exception>(Debug.LogException, exception, context);
		}
	}

	private void LogToConsole<T>(System.Action<T, UnityEngine.Object> log, T message, UnityEngine.Object context)
	{
		// A null context, or a destroyed one under Unity's overloaded equality, falls back to this
		// component, so every entry still points at an object.
		if (context == null)
		{
			context = this;
		}

		log(message, context);
	}
}
