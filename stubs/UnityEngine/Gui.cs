// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Immediate-mode GUI: drawing is inert, but every control answers what the host feeds. Each control
// drawn in a frame's OnGUI pass is listed in GuiFeed.Controls; a click or typed text the host queues
// (GuiFeed.Click / Type / ClickAt) is taken by the matching control in the next pass, and mouse and key
// input arrives through Event.current, one event per frame (Repaint when there is none).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8,
		Ignore = 11,
		Used = 12
	}

	public class Event
	{
		// Where the mouse is on the screen in GUI coordinates (origin top left, y down).
		internal Vector2 screenMousePosition;

		public EventType type { get; set; }

		// In the current GUI space, as Unity gives it: under GUI.matrix and inside scroll views.
		public Vector2 mousePosition
		{
			get { return this == current ? GUI.ToLocal(screenMousePosition) : screenMousePosition; }
			set { screenMousePosition = this == current ? GUI.matrix.MultiplyPoint3x4(value + GUI.clipOffset) : value; }
		}
		public int button { get; set; }
		public KeyCode keyCode { get; set; }
		public char character { get; set; }

		// The event being processed; a Repaint event when the host fed nothing.
		public static Event current { get; set; } = new Event { type = EventType.Repaint };

		public void Use()
		{
			type = EventType.Used;
		}

		public override string ToString()
		{
			switch (type)
			{
				case EventType.MouseDown:
				case EventType.MouseUp:
					return type + " " + button + " at " + GuiFeed.Format(screenMousePosition);
				case EventType.KeyDown:
				case EventType.KeyUp:
					return type + " " + keyCode + (character != '\0' ? " '" + character + "'" : "");
			}
			return type.ToString();
		}
	}

	public class GUIContent
	{
		public GUIContent() { text = ""; }
		public GUIContent(string text) { this.text = text ?? ""; }

		public string text { get; set; }
	}

	public class GUIStyle
	{
		// Built-in styles by name: text padding left, right, top, bottom.
		static readonly Dictionary<string, int[]> _builtIn = new Dictionary<string, int[]>(StringComparer.OrdinalIgnoreCase)
		{
			{ "label", new[] { 2, 2, 1, 2 } },
			{ "button", new[] { 6, 6, 3, 3 } },
			{ "toggle", new[] { 15, 0, 3, 0 } },
			{ "box", new[] { 4, 4, 4, 4 } },
			{ "textfield", new[] { 3, 3, 3, 3 } },
			{ "textarea", new[] { 3, 3, 3, 3 } },
		};

		int[] _padding = new int[4];

		public GUIStyle() { name = ""; }

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			fontSize = other.fontSize;
			_padding = (int[])other._padding.Clone();
		}

		public string name { get; set; }
		// 0: the font's own size.
		public int fontSize { get; set; }

		// The style of that name in the skin, as Unity gives for a string where a style is expected.
		public static implicit operator GUIStyle(string str)
		{
			GUIStyle style = new GUIStyle();
			int[] padding;
			if (_builtIn.TryGetValue(str, out padding))
			{
				style.name = str;
				style._padding = (int[])padding.Clone();
			}
			else
			{
				Debug.LogError("Unable to find style '" + str + "' in skin");
			}
			return style;
		}

		// A plain text measure: the default font is 12 px with 15 px lines and characters 7 px wide on average.
		public Vector2 CalcSize(GUIContent content)
		{
			float size = fontSize > 0 ? fontSize : 12f;
			string[] lines = (content == null || content.text == null ? "" : content.text).Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				longest = Math.Max(longest, line.Length);
			}
			float width = (float)Math.Ceiling(longest * size * 0.6f) + _padding[0] + _padding[1];
			float height = lines.Length * (float)Math.Round(size * 1.25f) + _padding[2] + _padding[3];
			return new Vector2(width, height);
		}
	}

	public static class GUILayoutUtility
	{
		public static Rect GetRect(GUIContent content, GUIStyle style)
		{
			Vector2 size = style.CalcSize(content);
			return new Rect(0f, 0f, size.x, size.y);
		}
	}

	public static class GUIUtility
	{
		public static int hotControl { get; set; }
		public static int keyboardControl { get; set; }

		// From the current GUI space (matrix and scroll views) to screen GUI coordinates (y down).
		public static Vector2 GUIToScreenPoint(Vector2 guiPoint)
		{
			return GUI.matrix.MultiplyPoint3x4(guiPoint + GUI.clipOffset);
		}
	}

	public static class GUI
	{
		internal static Vector2 clipOffset;
		// The visible area in GUI space before the matrix; controls outside it cannot be hit.
		static Rect _clip;
		static readonly Stack<KeyValuePair<Vector2, Rect>> _scrollViews = new Stack<KeyValuePair<Vector2, Rect>>();

		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		// Unity starts each script's OnGUI with a fresh GUI state.
		internal static void ResetState()
		{
			color = Color.white;
			contentColor = Color.white;
			enabled = true;
			matrix = Matrix4x4.identity;
			clipOffset = Vector2.zero;
			_clip = new Rect(-1e6f, -1e6f, 2e6f, 2e6f);
			_scrollViews.Clear();
		}

		internal static Rect ToScreen(Rect position)
		{
			Matrix4x4 m = matrix;
			Vector3 a = m.MultiplyPoint3x4(new Vector3(position.xMin + clipOffset.x, position.yMin + clipOffset.y, 0f));
			Vector3 b = m.MultiplyPoint3x4(new Vector3(position.xMax + clipOffset.x, position.yMax + clipOffset.y, 0f));
			return Rect.MinMaxRect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Max(a.x, b.x), Math.Max(a.y, b.y));
		}

		// Whether the current event is a left mouse press inside the control.
		static bool Pressed(Rect position)
		{
			Event e = Event.current;
			if (!enabled || e == null || e.type != EventType.MouseDown || e.button != 0)
			{
				return false;
			}
			Vector3 p = matrix.inverse.MultiplyPoint3x4(new Vector3(e.screenMousePosition.x, e.screenMousePosition.y, 0f));
			Vector2 unclipped = new Vector2(p.x, p.y);
			return _clip.Contains(unclipped) && position.Contains(unclipped - clipOffset);
		}

		// A screen GUI point in the current GUI space.
		internal static Vector2 ToLocal(Vector2 screenPoint)
		{
			Vector3 p = matrix.inverse.MultiplyPoint3x4(new Vector3(screenPoint.x, screenPoint.y, 0f));
			return new Vector2(p.x, p.y) - clipOffset;
		}

		public static void Label(Rect position, string text)
		{
			GuiFeed.Register("Label", position, text);
		}

		public static void Box(Rect position, string text)
		{
			GuiFeed.Register("Box", position, text);
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			GuiFeed.Register("Texture", position, image != null ? image.name : "");
		}

		public static bool Button(Rect position, string text)
		{
			GuiControl control = GuiFeed.Register("Button", position, text);
			if (!enabled)
			{
				return false;
			}
			if (GuiFeed.TakeClick(control))
			{
				return true;
			}
			if (Pressed(position))
			{
				Event.current.Use();
				return true;
			}
			return false;
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			return Toggle(position, value, text, "Toggle");
		}

		public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
		{
			GuiControl control = GuiFeed.Register("Toggle", position, text);
			if (enabled && GuiFeed.TakeClick(control))
			{
				value = !value;
			}
			else if (Pressed(position))
			{
				Event.current.Use();
				value = !value;
			}
			control.value = value;
			return value;
		}

		public static string TextField(Rect position, string text)
		{
			return TextControl("TextField", position, text, false);
		}

		public static string TextArea(Rect position, string text, GUIStyle style)
		{
			return TextControl("TextArea", position, text, true);
		}

		// Typed text from the host replaces the content; a click focuses the field, which then takes
		// key events (characters, Backspace, and Return in a text area).
		static string TextControl(string kind, Rect position, string text, bool multiline)
		{
			GuiControl control = GuiFeed.Register(kind, position, text);
			text = text ?? "";
			if (enabled)
			{
				string typed;
				Event e = Event.current;
				if (GuiFeed.TakeType(control, out typed))
				{
					text = typed;
				}
				else if (Pressed(position))
				{
					GUIUtility.keyboardControl = control.id;
					e.Use();
				}
				else if (GUIUtility.keyboardControl == control.id && e != null && e.type == EventType.KeyDown)
				{
					if (e.keyCode == KeyCode.Backspace)
					{
						if (text.Length > 0)
						{
							text = text.Substring(0, text.Length - 1);
						}
						e.Use();
					}
					else if (multiline && (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter))
					{
						text += "\n";
						e.Use();
					}
					else if (e.character >= ' ')
					{
						text += e.character;
						e.Use();
					}
				}
			}
			control.text = text;
			return text;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			_scrollViews.Push(new KeyValuePair<Vector2, Rect>(clipOffset, _clip));
			Rect visible = new Rect(position.x + clipOffset.x, position.y + clipOffset.y, position.width, position.height);
			_clip = Rect.MinMaxRect(Math.Max(_clip.xMin, visible.xMin), Math.Max(_clip.yMin, visible.yMin),
				Math.Min(_clip.xMax, visible.xMax), Math.Min(_clip.yMax, visible.yMax));
			clipOffset += new Vector2(position.x, position.y) - scrollPosition;
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			if (_scrollViews.Count > 0)
			{
				KeyValuePair<Vector2, Rect> outer = _scrollViews.Pop();
				clipOffset = outer.Key;
				_clip = outer.Value;
			}
		}
	}

	/// <summary>A control drawn in the last OnGUI pass, as GuiFeed.Controls lists it (not part of Unity).</summary>
	public class GuiControl
	{
		public int index;
		public int id;
		public string kind;
		public string text;
		// The text of the label drawn just before it in the same OnGUI, e.g. the name of a text field.
		public string caption;
		// Screen GUI coordinates (origin top left, y down), after the GUI matrix and scroll views.
		public Rect rect;
		public bool value;
		public bool enabled;
		public Color color;
		public string owner;

		public override string ToString()
		{
			StringBuilder s = new StringBuilder();
			s.Append('#').Append(index).Append(' ').Append(kind);
			if (kind == "Toggle")
			{
				s.Append(value ? " [x]" : " [ ]");
			}
			s.Append(" \"").Append(text).Append('"');
			if ((kind == "TextField" || kind == "TextArea") && !string.IsNullOrEmpty(caption))
			{
				s.Append(" after \"").Append(caption).Append('"');
			}
			s.Append(" at ").Append(GuiFeed.Format(new Vector2(rect.x, rect.y)))
				.Append(' ').Append(GuiFeed.Format(new Vector2(rect.width, rect.height)));
			if (!enabled)
			{
				s.Append(" disabled");
			}
			if (owner != null)
			{
				s.Append(" (").Append(owner).Append(')');
			}
			return s.ToString();
		}
	}

	/// <summary>
	/// What the host uses to see and work the OnGUI controls (not part of Unity). A target is a control's
	/// text ("Connect"), for text fields also the label drawn before it ("IP"), or "#N", the control's
	/// index in Controls. The frame runner calls BeginFrame before the frame's OnGUI calls, BeginCall
	/// before each behaviour's OnGUI, and EndFrame after them.
	/// </summary>
	public static class GuiFeed
	{
		class Pending
		{
			public bool click;
			public string target;
			public string text;
		}

		static readonly List<Pending> _pending = new List<Pending>();
		static readonly Queue<Event> _events = new Queue<Event>();
		static Vector2 _guiMouse = new Vector2(-1f, -1f);
		static Vector3 _lastInputMouse;
		static string _owner;
		static string _lastLabel;
		static int _nextId;

		// The controls of the last OnGUI pass, in drawing order.
		public static readonly List<GuiControl> Controls = new List<GuiControl>();
		// Queued actions the last pass had no control for.
		public static readonly List<string> Missed = new List<string>();

		// A Button or Toggle with that text is clicked in the next pass. If none is drawn but a label,
		// box or texture is, the click is posted as a mouse press at its centre for the frame after.
		public static void Click(string target)
		{
			_pending.Add(new Pending { click = true, target = target });
		}

		// The text field with that target gets this text in the next pass; a null target: the first one.
		public static void Type(string target, string text)
		{
			_pending.Add(new Pending { click = false, target = target, text = text ?? "" });
		}

		// A left mouse press at a screen GUI point (origin top left) in the next frame.
		public static void ClickAt(Vector2 guiPosition)
		{
			Post(new Event { type = EventType.MouseDown, screenMousePosition = guiPosition });
		}

		// Queues an event; one event is Event.current per frame.
		public static void Post(Event e)
		{
			_events.Enqueue(e);
		}

		public static void BeginFrame()
		{
			Controls.Clear();
			Missed.Clear();
			_nextId = 0;
			QueueInputEvents();
			Event e = _events.Count > 0 ? _events.Dequeue() : new Event { type = EventType.Repaint, screenMousePosition = _guiMouse };
			if (e.type == EventType.MouseDown || e.type == EventType.MouseUp)
			{
				_guiMouse = e.screenMousePosition;
			}
			Event.current = e;
			BeginCall(null);
		}

		// Fresh GUI state for a behaviour's OnGUI.
		public static void BeginCall(Object owner)
		{
			GUI.ResetState();
			_owner = owner == null ? null : owner.name;
			_lastLabel = null;
		}

		public static void EndFrame()
		{
			foreach (Pending action in _pending)
			{
				GuiControl shown = action.click ? FindShown(action.target) : null;
				if (shown != null)
				{
					ClickAt(shown.rect.center);
				}
				else
				{
					Missed.Add((action.click ? "click " : "type into ") + action.target + (Controls.Exists(c => !c.enabled && Matches(c, action.target)) ? " (disabled)" : ""));
				}
			}
			_pending.Clear();
			GUI.ResetState();
			Event.current = new Event { type = EventType.Repaint, screenMousePosition = _guiMouse };
		}

		// Mouse presses and releases, keys and typed characters of this frame's Input become events.
		static void QueueInputEvents()
		{
			Vector3 mouse = Input.mousePosition;
			if (mouse != _lastInputMouse)
			{
				_lastInputMouse = mouse;
				_guiMouse = new Vector2(mouse.x, Screen.height - mouse.y);
			}
			Vector2 at = new Vector2(mouse.x, Screen.height - mouse.y);
			foreach (KeyCode key in Input.KeysDown)
			{
				if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)
				{
					Post(new Event { type = EventType.MouseDown, button = key - KeyCode.Mouse0, screenMousePosition = at });
				}
				else
				{
					Post(new Event { type = EventType.KeyDown, keyCode = key });
				}
			}
			for (int b = 0; b < 3; b++)
			{
				if (Input.GetKeyUp(KeyCode.Mouse0 + b))
				{
					Post(new Event { type = EventType.MouseUp, button = b, screenMousePosition = at });
				}
			}
			foreach (char c in Input.inputString)
			{
				if (c >= ' ')
				{
					Post(new Event { type = EventType.KeyDown, character = c });
				}
			}
		}

		internal static GuiControl Register(string kind, Rect position, string text)
		{
			GuiControl control = new GuiControl
			{
				index = Controls.Count,
				id = ++_nextId,
				kind = kind,
				text = text ?? "",
				caption = _lastLabel,
				rect = GUI.ToScreen(position),
				value = false,
				enabled = GUI.enabled,
				color = GUI.color,
				owner = _owner
			};
			Controls.Add(control);
			if (kind == "Label")
			{
				_lastLabel = control.text;
			}
			return control;
		}

		static bool Matches(GuiControl control, string target)
		{
			int index;
			if (target != null && target.StartsWith("#") && int.TryParse(target.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
			{
				return control.index == index;
			}
			return control.text == target || (control.caption == target && (control.kind == "TextField" || control.kind == "TextArea"));
		}

		// A label, box or texture of the pass for a target.
		static GuiControl FindShown(string target)
		{
			foreach (GuiControl control in Controls)
			{
				bool shown = control.kind == "Label" || control.kind == "Box" || control.kind == "Texture";
				if (shown && Matches(control, target))
				{
					return control;
				}
			}
			return null;
		}

		internal static bool TakeClick(GuiControl control)
		{
			for (int i = 0; i < _pending.Count; i++)
			{
				if (_pending[i].click && Matches(control, _pending[i].target))
				{
					_pending.RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		internal static bool TakeType(GuiControl control, out string text)
		{
			for (int i = 0; i < _pending.Count; i++)
			{
				Pending action = _pending[i];
				if (!action.click && (action.target == null || Matches(control, action.target)))
				{
					_pending.RemoveAt(i);
					text = action.text;
					return true;
				}
			}
			text = null;
			return false;
		}

		internal static string Format(Vector2 v)
		{
			return "(" + v.x.ToString("0.#", CultureInfo.InvariantCulture) + ", " + v.y.ToString("0.#", CultureInfo.InvariantCulture) + ")";
		}
	}
}
