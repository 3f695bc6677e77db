// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Input: touches, keys, mouse, axes, typed text and acceleration, all fed by the host through InputFeed.
// Per-frame state (key/button downs and ups, typed text, scroll, ended touches) lasts one frame:
// the frame runner calls Input.EndFrame() after everything of the frame has run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, TouchPhase phase)
		{
			this.fingerId = fingerId;
			this.position = position;
			this.phase = phase;
			deltaPosition = Vector2.zero;
		}

		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static readonly List<Touch> touchList = new List<Touch>();
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _releaseAtEndOfFrame = new HashSet<KeyCode>();
		internal static Vector3 mousePositionRaw;
		internal static Vector3 mouseDelta;
		internal static float scroll;
		internal static string typed = "";
		internal static Vector3 accelerationRaw = new Vector3(0f, 0f, -1f);
		static bool _reset;

		public static int touchCount { get { return touchList.Count; } }

		public static Touch GetTouch(int index)
		{
			return touchList[index];
		}

		public static bool GetKey(KeyCode key) { return !_reset && _held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return !_reset && _down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !_reset && _up.Contains(key); }

		public static Vector3 mousePosition { get { return mousePositionRaw; } }

		public static string inputString { get { return _reset ? "" : typed; } }

		public static Vector3 acceleration { get { return accelerationRaw; } }

		// Unity's default input axes; an axis that is not set up throws as in Unity.
		public static float GetAxis(string axisName)
		{
			if (_reset)
			{
				return 0f;
			}
			switch (axisName)
			{
				case "Mouse ScrollWheel":
					return scroll;
				case "Mouse X":
					return mouseDelta.x * 0.1f;
				case "Mouse Y":
					return mouseDelta.y * 0.1f;
				case "Horizontal":
					return (_held.Contains(KeyCode.RightArrow) || _held.Contains(KeyCode.D) ? 1f : 0f)
						- (_held.Contains(KeyCode.LeftArrow) || _held.Contains(KeyCode.A) ? 1f : 0f);
				case "Vertical":
					return (_held.Contains(KeyCode.UpArrow) || _held.Contains(KeyCode.W) ? 1f : 0f)
						- (_held.Contains(KeyCode.DownArrow) || _held.Contains(KeyCode.S) ? 1f : 0f);
			}
			throw new ArgumentException("Input Axis " + axisName + " is not setup.");
		}

		// Input reads as nothing for the rest of this frame, as in Unity.
		public static void ResetInputAxes()
		{
			_reset = true;
		}

		internal static void Press(KeyCode key)
		{
			if (_held.Add(key))
			{
				_down.Add(key);
			}
		}

		internal static void Release(KeyCode key)
		{
			if (_held.Remove(key))
			{
				_up.Add(key);
			}
		}

		internal static void Tap(KeyCode key)
		{
			Press(key);
			_releaseAtEndOfFrame.Add(key);
		}

		// A new start: no touches, keys or typed text.
		internal static void Clear()
		{
			touchList.Clear();
			_held.Clear();
			_down.Clear();
			_up.Clear();
			_releaseAtEndOfFrame.Clear();
			typed = "";
			scroll = 0f;
			mouseDelta = Vector3.zero;
			_reset = false;
		}

		internal static IEnumerable<KeyCode> KeysDown { get { return _down; } }

		// Called by the frame runner once per frame, after OnGUI: ends the one-frame state.
		internal static void EndFrame()
		{
			_down.Clear();
			_up.Clear();
			foreach (KeyCode key in _releaseAtEndOfFrame)
			{
				Release(key);
			}
			_releaseAtEndOfFrame.Clear();
			typed = "";
			scroll = 0f;
			mouseDelta = Vector3.zero;
			_reset = false;
			for (int i = touchList.Count - 1; i >= 0; i--)
			{
				Touch touch = touchList[i];
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					touchList.RemoveAt(i);
					continue;
				}
				touch.phase = TouchPhase.Stationary;
				touch.deltaPosition = Vector2.zero;
				touchList[i] = touch;
			}
			TouchScreenKeyboard.EndFrame();
		}
	}

	/// <summary>
	/// What the host calls to feed input (not part of Unity). Keys and mouse buttons stay held until
	/// released; a touch that began or moved becomes Stationary on the next frame, and an ended touch
	/// is gone on the next frame.
	/// </summary>
	public static class InputFeed
	{
		public static void TouchBegin(int fingerId, Vector2 position)
		{
			SetTouch(fingerId, position, TouchPhase.Began);
		}

		public static void TouchMove(int fingerId, Vector2 position)
		{
			SetTouch(fingerId, position, TouchPhase.Moved);
		}

		public static void TouchEnd(int fingerId, Vector2 position)
		{
			SetTouch(fingerId, position, TouchPhase.Ended);
		}

		static int FindTouch(int fingerId)
		{
			for (int i = 0; i < Input.touchList.Count; i++)
			{
				if (Input.touchList[i].fingerId == fingerId)
				{
					return i;
				}
			}
			return -1;
		}

		static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
		{
			int i = FindTouch(fingerId);
			if (i < 0)
			{
				Input.touchList.Add(new Touch(fingerId, position, phase));
				return;
			}
			Touch touch = Input.touchList[i];
			// A touch that began this frame keeps Began when it also moves.
			touch.deltaPosition += position - touch.position;
			touch.position = position;
			if (!(touch.phase == TouchPhase.Began && phase == TouchPhase.Moved))
			{
				touch.phase = phase;
			}
			Input.touchList[i] = touch;
		}

		public static void KeyDown(KeyCode key) { Input.Press(key); }
		public static void KeyUp(KeyCode key) { Input.Release(key); }
		// Down this frame, released (Up) on the next.
		public static void KeyPress(KeyCode key) { Input.Tap(key); }

		public static void AddInputString(string text) { Input.typed += text; }

		public static void SetAcceleration(Vector3 acceleration) { Input.accelerationRaw = acceleration; }

		public static void SetScreen(int width, int height, float dpi)
		{
			Screen.widthRaw = width;
			Screen.heightRaw = height;
			Screen.dpiRaw = dpi;
		}

		// The last keyboard TouchScreenKeyboard.Open gave out, or null.
		public static TouchScreenKeyboard keyboard { get { return TouchScreenKeyboard.last; } }

		// Types into the open keyboard (replacing its text); done closes it after the next frame.
		public static bool KeyboardType(string text, bool done)
		{
			TouchScreenKeyboard k = TouchScreenKeyboard.last;
			if (k == null || !k.active)
			{
				return false;
			}
			k.text = text;
			if (done)
			{
				k.doneRaw = true;
			}
			return true;
		}
	}
}
