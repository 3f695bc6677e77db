/*
 * A quad-mesh sprite button that draws one of two sprites from its sprite set and turns pointer
 * events into calls on a bound handler. Start resolves the handler text into a bool-property
 * setter or a parameterless method by reflection, builds the mesh through Setup, and picks the
 * camera used for hit tests. InputController calls HandleInput, which routes to the press logic of
 * the configured ButtonType. Each press path flips _down, calls SetState through UpdateState to
 * swap the sprite and recompute the clickable rectangle, and may call LaunchHandler.
 * IsInsideButton projects that rectangle to screen space for the hit tests.
 */
using UnityEngine;
using System.Reflection;
using ValneZo;

[ExcludeFromHandlerList]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class SpriteButton : SpriteSetMaterial, ISizable, ISprite, IInputDepth
{
	/// <summary>
	/// Shape of a bound bool-property setter; LaunchHandler passes it the button's current _down
	/// value.
	/// </summary>
	public delegate void BoolPropertyDelegate(bool _value);
	public delegate void FunctionDelegate();

	public struct ButtonState
	{
		public string name;
		public bool state;
	}

	/// <summary>
	/// Picks which Handle...Button method HandleInput uses: Toggle flips on a release inside,
	/// Repeat fires on every event while held, OneShot fires on release, and OneShotImmediate fires
	/// on press.
	/// </summary>
	public enum ButtonType
	{
		Toggle,
		Repeat,
		OneShot,
		OneShotImmediate
	}
	
	private Camera __cam;
	public object data;
	/// <summary>
	/// InputController frame in which _screenBounds was last computed; IsInsideButton compares
	/// against it to reuse the rectangle within one frame.
	/// </summary>
	private int _boundsFrame = 0;
	
	// touch up inside handler, ((gameObjectName.)ScriptName.)Handler - function or boolean property (parameter will be state)
	public string handler = string.Empty;

	/// <summary>
	/// GUIDs of the sprites shown in the up and down states; Setup fills an empty one with the
	/// first sprite's GUID.
	/// </summary>
	public string defaultGUID;
	public string downGUID;

	public ButtonType type;

	/// <summary>
	/// Four corner positions and UVs, kept so SetState can overwrite them in place and push them
	/// into _mesh.
	/// </summary>
	[SerializeField]
	private Vector3[] _vertices;

	[SerializeField]
	private Vector2[] _uvs;

	/// <summary>
	/// This button's own mesh; Validate clears it when another button's MeshFilter holds the same
	/// mesh, so Setup then builds a fresh one.
	/// </summary>
	[SerializeField]
	private Mesh _mesh;

	[SerializeField]
	private float _sizeOverride = 1.0f;

	[SerializeField]
	private bool _useSizeOverride;

	[SerializeField]
	private Rect _clickableAreaOverride = new Rect();
	
	[SerializeField]
	private bool _useClickableAreaOverride;

	/// <summary>
	/// _down drives which sprite is shown and the value handed to a property handler; _isPressing
	/// is read only by the Toggle path and Cancel.
	/// </summary>
	private bool _down = false;
	private bool _isPressing;

	/// <summary>
	/// Clickable rectangle in local units, written by SetState and read by IsInsideButton.
	/// </summary>
	private Vector2 _size = Vector2.one;
	
	private Rect _screenBounds;

	// Handler to call when released.
	private BoolPropertyDelegate _propertyHandler;
	private FunctionDelegate _functionHandler;

	/// <summary>
	/// Non-null only while LaunchHandler runs, so a handler can read which button invoked it.
	/// </summary>
	private static SpriteButton _current = null;

	private Vector2 _offset = Vector2.zero;

	private float _cachedDepth;
	
	public Vector2 size
	{
		get
		{
			return _size;
		}
		set
		{
			_size = value;
		}
	}

	/// <summary>
	/// Stored as a Vector2, so the getter always returns z = 0 and the setter drops z.
	/// </summary>
	public Vector3 offset
	{
		get
		{
			return _offset;
		}
		set
		{
			_offset = value;
		}
	}

	public Vector3 actualOffset
	{
		get
		{
			return offset;
		}
	}

	public Vector3 localPosition
	{
		get
		{
			return transform.localPosition;
		}
		set
		{
			transform.localPosition = value;
		}
	}

	public Vector3 localEulerAngles
	{
		get
		{
			return transform.localEulerAngles;
		}
		set
		{
			transform.localEulerAngles = value;
		}
	}

	public Vector3 localScale
	{
		get
		{
			return transform.localScale;
		}
		set
		{
			transform.localScale = value;
		}
	}

	public string spriteGUID
	{
		get
		{
			return defaultGUID;
		}
		set
		{
		}
	}

	public bool useSizeOverride
	{
		get
		{
			return _useSizeOverride;
		}
		set
		{
			// Rebuilds the mesh only on a real change, so repeated assignments of the same value
			// cost nothing.
			if (value != _useSizeOverride)
			{
				_useSizeOverride = value;
				Setup();
			}
		}
	}

	public float sizeOverride
	{
		get
		{
			return _sizeOverride;
		}
		set
		{
			// Changes below 0.0001 count as equal, which keeps float round-off from triggering a
			// rebuild.
			if (Mathf.Abs(value - _sizeOverride) > 0.0001f)
			{
				_sizeOverride = value;
				Setup();
			}
		}
	}

	public bool useClickableAreaOverride
	{
		get
		{
			return _useClickableAreaOverride;
		}
		set
		{
			if (value != _useClickableAreaOverride)
			{
				_useClickableAreaOverride = value;
				Setup();
			}
		}
	}

	public Rect clickableAreaOverride
	{
		get
		{
			return _clickableAreaOverride;
		}
		set
		{
			if (Mathf.Abs(value.x - _clickableAreaOverride.x) > 0.0001f ||
			    Mathf.Abs(value.y - _clickableAreaOverride.y) > 0.0001f ||
			    Mathf.Abs(value.width - _clickableAreaOverride.width) > 0.0001f ||
			    Mathf.Abs(value.height - _clickableAreaOverride.height) > 0.0001f)
			{
				_clickableAreaOverride = value;
				Setup();
			}
		}
	}

	public static SpriteButton current
	{
		get
		{
			return _current;
		}
	}

	/// <summary>
	/// Takes the sprite camera if one exists, otherwise the main camera, then registers HandleInput
	/// with this button as its depth source; Start may later replace the camera.
	/// </summary>
	protected void OnEnable()
	{
		SpriteCamera __spriteCamera = SpriteCamera.Instance;
		
		if (__spriteCamera != null)
		{
			__cam = __spriteCamera.camera;
		}
		else
		{
			__cam = Camera.main;
		}

		if (__cam == null)
		{
			Debug.LogWarning("No camera to calculate screenrect: " + gameObject.name);
		}
		
		InputController.Instance.Register(new System.Func<InputEventData, bool>(HandleInput), (IInputDepth)this);
	}

	protected void OnDisable()
	{
		InputController.Instance.Deregister(new System.Func<InputEventData, bool>(this.HandleInput));
	}

	/// <summary>
	/// Warns about GUIDs the sprite set does not contain, binds the handler, builds the mesh, then
	/// picks the hit-test camera.
	/// </summary>
	protected void Start()
	{
		if (spriteSet != null)
		{
			if (spriteSet.FindByGUID(defaultGUID) == null)
			{
				Debug.LogWarning("Invalid default button assigned to " + gameObject.name);
			}
			
			if (spriteSet.FindByGUID(downGUID) == null)
			{
				Debug.LogWarning("Invalid down button assigned to " + gameObject.name);
			}
		}
		
		if (!string.IsNullOrEmpty(handler))
		{
			// Example: "Menu.AudioPanel.muted" splits into three parts and binds to a component
			// instance, while "AudioPanel.muted" splits into two and binds statically; empty
			// segments are dropped, so "a..b" counts as two parts.
			string[] __parts = handler.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);

			if (__parts.Length == 3)
			{
				string __goName = __parts[0].Trim();
				string __scriptType = __parts[1].Trim();
				string __member = __parts[2].Trim();
				
				SetupInstanceHandler(__goName, __scriptType, __member);
			}
			else if (__parts.Length == 2)
			{
				string __scriptType = __parts[0].Trim();
				string __member = __parts[1].Trim();
				
				SetupStaticHandler(__scriptType, __member);
			}
			else
			{
				Debug.LogWarning("Handler on " + gameObject.name + " has invalid format.");
			}
		}

		Setup();

		// Precedence: the first ancestor with a camera, then the sprite camera, then the main
		// camera.
		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			if (t.camera != null)
			{
				__cam = t.camera;
				break;
			}
		}

		if (__cam == null)
		{
			SpriteCamera __spriteCamera = SpriteCamera.Instance;

			if (__spriteCamera != null)
			{
				__cam = __spriteCamera.camera;
			}
		}

		if (__cam == null)
		{
			__cam = Camera.main;
		}

		if (__cam == null)
		{
			Debug.LogWarning("No camera to calculate screenrect: " + gameObject.name);
		}

	}

	/// <summary>
	/// Looks up a type by name and binds a public static member with that name: a property whose
	/// setter takes a single bool, or a parameterless method.
	/// </summary>
	private void SetupStaticHandler(string __scriptType, string __member)
	{
		System.Type __type = System.Type.GetType(__scriptType);
		
		if (__type == null)
		{
			Debug.LogWarning("Unable to find script " + __scriptType + " - cannot use handler");
		}
		else
		{
			MemberInfo[] __members = __type.GetMember(__member, BindingFlags.Static | BindingFlags.Public);
			
			if (__members.Length == 0)
			{
				Debug.LogWarning("Unable to find member " + __member + " on " + __type + " - cannot use handler.");
			}
			else
			{
				for (int i = 0; i < __members.Length; i++)
				{
					MemberInfo __memberInfo = __members[i];
					
					// A property qualifies only if it has a setter with exactly one bool
					// parameter; any other property is skipped.
					if (__memberInfo.MemberType == MemberTypes.Property)
					{
						PropertyInfo __propertyInfo = __type.GetProperty(__member);
						MethodInfo __methodInfo = __propertyInfo.GetSetMethod();
						
						if (__methodInfo == null)
						{
							continue;
						}
						
						ParameterInfo[] __parameterInfo = __methodInfo.GetParameters();
						
						if (__parameterInfo.Length != 1)
						{ 
							continue;
						}
						
						if (__parameterInfo[0].ParameterType != typeof(bool))
						{
							continue;
						}
						
						// A null target makes the delegate call the static setter.
						_propertyHandler = (BoolPropertyDelegate)System.Delegate.CreateDelegate(typeof(BoolPropertyDelegate), null, __methodInfo);
						
						__methodInfo = __propertyInfo.GetGetMethod();
						
						if (__methodInfo != null)
						{
							// When a getter exists, its current value seeds the button's state, so
							// the button starts out matching the property.
							_down = (bool)__methodInfo.Invoke(null, null);
						}
					}
					else if (__memberInfo.MemberType == MemberTypes.Method)
					{
						// Only the overload with no parameters is bound.
						MethodInfo __methodInfo = __type.GetMethod(__member, new System.Type[] {});
						
						_functionHandler = (FunctionDelegate)System.Delegate.CreateDelegate(typeof(FunctionDelegate), null, __methodInfo);
					}
				}
				
				if (_functionHandler == null && _propertyHandler == null)
				{
					Debug.LogWarning("Could not find static method or property of type bool with name: " + __member);
				}
			}
			
			// Pushes the starting state back into the property right after binding, so the setter
			// runs once before any press.
			if (_propertyHandler != null)
			{
				_propertyHandler(_down);
			}
		}

	}

	/// <summary>
	/// Same binding rules as SetupStaticHandler, but the member is looked up on a component found
	/// by object name and script type name, and the delegates are bound to that component.
	/// </summary>
	private void SetupInstanceHandler(string __goName, string __scriptType, string __member)
	{
		GameObject __go = GameObject.Find(__goName);
		
		if (__go == null)
		{
			Debug.LogWarning("Unable to find GameObject: " + __goName + " - cannot use handler.");
		}
		else
		{
			// The component is looked up by its type name as text.
			Component __component = __go.GetComponent(__scriptType);

			if (__component == null)
			{
				Debug.LogWarning("Unable to find script on " + __goName + ": " + __scriptType + " - cannot use handler");
			}
			else
			{
				MemberInfo[] __members = __component.GetType().GetMember(__member);

				if (__members.Length == 0)
				{
					Debug.LogWarning("Unable to find member " + handler + " - cannot use handler.");
				}
				else
				{
					for (int i = 0; i < __members.Length; i++)
					{
						MemberInfo __memberInfo = __members[i];
					
						if (__memberInfo.MemberType == MemberTypes.Property)
						{
							PropertyInfo __propertyInfo = __component.GetType().GetProperty(__member);
							MethodInfo __methodInfo = __propertyInfo.GetSetMethod();
							
							if (__methodInfo == null)
							{
								continue;
							}
							
							ParameterInfo[] __parameterInfo = __methodInfo.GetParameters();
							
							if (__parameterInfo.Length != 1)
							{ 
								continue;
							}
							
							if (__parameterInfo[0].ParameterType != typeof(bool))
							{
								continue;
							}
							
							_propertyHandler = (BoolPropertyDelegate)System.Delegate.CreateDelegate(typeof(BoolPropertyDelegate), __component, __methodInfo);

							__methodInfo = __propertyInfo.GetGetMethod();
							
							if (__methodInfo != null)
							{
								_down = (bool)__methodInfo.Invoke(__component, null);
							}
						}
						else if (__memberInfo.MemberType == MemberTypes.Method)
						{
							MethodInfo __methodInfo = __component.GetType().GetMethod(__member, new System.Type[] {});

							_functionHandler = (FunctionDelegate)System.Delegate.CreateDelegate(typeof(FunctionDelegate), __component, __methodInfo);
						}
					}
					
					if (_functionHandler == null && _propertyHandler == null)
					{
						Debug.LogWarning("Could not find instance method or property of type bool with name: " + __member);
					}
				}

				if (_propertyHandler != null)
				{
					_propertyHandler(_down);
				}
			}
		}
	}

	/// <summary>
	/// Returns false and drops _mesh when any other SpriteButton's MeshFilter holds the same mesh
	/// as this one, so Setup gives this button its own mesh instead of editing a shared one.
	/// </summary>
	public bool Validate()
	{
		SpriteButton[] __buttons = Resources.FindObjectsOfTypeAll(typeof(SpriteButton)) as SpriteButton[];

		for (int i = 0; i < __buttons.Length; i++)
		{
			if (__buttons[i] == this)
			{
				continue;
			}

			MeshFilter __meshFilter = __buttons[i].GetComponent<MeshFilter>();

			if (__meshFilter != null &&
			    __meshFilter.sharedMesh == _mesh)
			{
				_mesh = null;
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Fills empty GUIDs, ensures a mesh of this button's own, shapes it to the current sprite, and
	/// assigns it to the MeshFilter; the property setters call it again after each change.
	/// </summary>
	[SpriteSetUpdateCallback]
	public void Setup()
	{
		if (spriteSet != null)
		{
			if (string.IsNullOrEmpty(defaultGUID))
			{
				defaultGUID = spriteSet.sprites[0].textureGUID;
			}
			
			if (string.IsNullOrEmpty(downGUID))
			{
				downGUID = spriteSet.sprites[0].textureGUID;
			}
		}

		Validate();

		// Placeholder 64 by 64 quad with full UVs; when a sprite set and default GUID exist,
		// UpdateState replaces these corners right away.
		if (_mesh == null)
		{
			_mesh = MeshUtility.CreateMesh("SpriteButton " + name);
			_vertices = new Vector3[4];
			_uvs = new Vector2 [4];
			
			_vertices[0] = new Vector3(0, 0, 0);
			_vertices[1] = new Vector3(0, 64.0f, 0);
			_vertices[2] = new Vector3(64.0f, 64.0f, 0);
			_vertices[3] = new Vector3(64.0f, 0, 0);
			
			_uvs[0] = new Vector2(0.0f, 0.0f);
			_uvs[1] = new Vector2(0.0f, 1.0f);
			_uvs[2] = new Vector2(1.0f, 1.0f);
			_uvs[3] = new Vector2(1.0f, 0.0f);
			
			// Two triangles, 0-1-2 and 2-3-0, share the diagonal from corner 0 to corner 2 and
			// cover the quad.
			int[] __triangles = new int[6];
			__triangles[0] = 0;
			__triangles[1] = 1;
			__triangles[2] = 2;
			__triangles[3] = 2;
			__triangles[4] = 3;
			__triangles[5] = 0;
			
			_mesh.vertices = _vertices;
			_mesh.uv = _uvs;
			_mesh.triangles = __triangles;
		}
		
		if (spriteSet != null && !string.IsNullOrEmpty(defaultGUID))
		{
			UpdateState();
		}

		GetComponent<MeshFilter>().sharedMesh = _mesh;
	}

	private void UpdateState()
	{
		if (_down)
		{
			SetState(downGUID);
		}
		else
		{
			SetState(defaultGUID);
		}
	}

	/// <summary>
	/// Rebuilds the quad from the sprite's padding and pixel size. Example: padding (4, 2),
	/// pixelSize (32, 16), sizeOverride 2 gives x from 8 to 72 and y from 4 to 36.
	/// </summary>
	private void SetState(string __guid)
	{
		if (spriteSet == null)
		{
			Debug.LogWarning("No SpriteSet on SpriteButton");
			return;
		}

		SpriteSet.Sprite __sprite = spriteSet.FindByGUID(__guid);
		
		if (__sprite != null)
		{
			float __p = __sprite.padding.x;
			float __r = __p + __sprite.pixelSize.x;
			float __t = __sprite.padding.y;
			float __s = __t + __sprite.pixelSize.y;

			if (_useSizeOverride)
			{
				__p *= _sizeOverride;
				__r *= _sizeOverride;
				__t *= _sizeOverride;
				__s *= _sizeOverride;
			}
			
			_vertices[0] = new Vector3(__p, __t, 0);
			_vertices[1] = new Vector3(__p, __s, 0);
			_vertices[2] = new Vector3(__r, __s, 0);
			_vertices[3] = new Vector3(__r, __t, 0);
			
			// UVs come straight from the sprite's source rectangle, corner for corner with the
			// vertices.
			Rect __source = __sprite.source;
			
			_uvs[0] = new Vector2(__source.x, __source.y);
			_uvs[1] = new Vector2(__source.x, __source.y + __source.height);
			_uvs[2] = new Vector2(__source.x + __source.width, __source.y + __source.height);
			_uvs[3] = new Vector2(__source.x + __source.width, __source.y);
			
			_mesh.vertices = _vertices;
			_mesh.uv = _uvs;
			
			_mesh.RecalculateBounds();

			// The clickable rectangle is either the override or the sprite's own area; either one
			// is then scaled by sizeOverride when that is on.
			if (_useClickableAreaOverride)
			{
				_offset.x = _clickableAreaOverride.x;
				_offset.y = _clickableAreaOverride.y;

				_size.x = _clickableAreaOverride.width;
				_size.y = _clickableAreaOverride.height;
			}
			else
			{
				_offset.x = __sprite.padding.x;
				_offset.y = __sprite.padding.y;

				_size.x = __sprite.pixelSize.x;
				_size.y = __sprite.pixelSize.y;
			}

			if (_useSizeOverride)
			{
				_offset.x *= _sizeOverride;
				_offset.y *= _sizeOverride;
				
				_size.x *= _sizeOverride;
				_size.y *= _sizeOverride;
			}
		}
		else
		{
			Debug.LogWarning("Invalid GUID: " + __guid);
		}

	}
	
	/// <summary>
	/// Clears a pending toggle press so the next release does not flip the button.
	/// </summary>
	public void Cancel()
	{
		_isPressing = false;
	}

	/// <summary>
	/// Returns whether this event landed inside the button and was used by the chosen press path;
	/// an unknown type logs a warning and returns false.
	/// </summary>
	public bool HandleInput(InputEventData data)
	{
		InputEvent __event = data.type;
		Vector2 __pos = data.pos;

		bool __inside = false;
		
		switch (type)
		{
			case ButtonType.Toggle:
			{
				__inside = HandleToggleButton(__event, __pos);
				break;
			}
			
			case ButtonType.OneShot:
			{
				__inside = HandleOneShotButton(__event, __pos);
				break;
			}
				
			case ButtonType.OneShotImmediate:
			{
				__inside = HandleOneShotImmediateButton(__event, __pos);
				break;
			}
				
			case ButtonType.Repeat:
			{
				__inside = HandleRepeatButton(__event, __pos);
				break;
			}
				
			default:
			{
				Debug.LogWarning("Unhandled button type: " + type);
				break;
			}
		}
		
		return __inside;
	}

	/// <summary>
	/// A press counts only if the Down and the Up both land inside; any event outside clears
	/// _isPressing, so dragging off and back in before release does nothing.
	/// </summary>
	private bool HandleToggleButton(InputEvent __event, Vector2 __pos)
	{
		bool __inside = false;
		bool __triggered = false;

		if (IsInsideButton(__pos))
		{
			if (__event == InputEvent.Down)
			{
				_isPressing = true;
				__inside = true;
			}
			else if (__event == InputEvent.Up)
			{
				if (_isPressing == true)
				{
					_isPressing = false;
					__triggered = true;
					__inside = true;
				}
			}
		}
		else
		{
			_isPressing = false;
		}

		if (__triggered)
		{
			_down = !_down;
			LaunchHandler();
			UpdateState();
		}
		
		return __inside;
	}

	/// <summary>
	/// Recomputes the down state from this event alone: it stays down only while Hold events land
	/// inside, and a Down inside starts it.
	/// </summary>
	private bool HandleOneShotButton(InputEvent __event, Vector2 __pos)
	{
		bool __inside = false;
		bool __wasOutside = false;
		bool __down = false; // *local to the method*
		
		if (_down)
		{
			if (__event == InputEvent.Hold)
			{
				if (IsInsideButton(__pos))
				{
					__down = true;
					__inside = true;
				}
				else
				{
					__wasOutside = true;
				}
			}
		}
		else
		{
			if (__event == InputEvent.Down)
			{
				if (IsInsideButton(__pos))
				{
					__down = true;
					__inside = true;
				}
			}
		}

		// Changed - state updated.
		if (__down != _down)
		{
			// Fires only on a down-to-up change that was not caused by a Hold outside. Example:
			// Down inside, then Up, fires; Down inside, then Hold outside, releases without
			// firing.
			if (_down && !__down && !__wasOutside)
			{
				LaunchHandler();
			}
			
			_down = __down;
			UpdateState();
		}
		
		return __inside;
	}

	/// <summary>
	/// Like OneShot, but the handler fires on the up-to-down change, at the moment of pressing.
	/// </summary>
	private bool HandleOneShotImmediateButton(InputEvent __event, Vector2 __pos)
	{
		bool __inside = false;
		bool __down = false; // *local to the method*
		
		if (_down)
		{
			if (__event == InputEvent.Hold)
			{
				if (IsInsideButton(__pos))
				{
					__down = true;
					__inside = true;
				}
			}
		}
		else
		{
			if (__event == InputEvent.Down)
			{
				if (IsInsideButton(__pos))
				{
					__down = true;
					__inside = true;
				}
			}
		}
		
		// Changed - state updated.
		if (__down != _down)
		{
			if (_down == false && __down == true)
			{
				LaunchHandler();
			}

			_down = __down;
			UpdateState();
		}
		
		return __inside;
	}

	/// <summary>
	/// Down or Hold inside keeps the button down; any other event releases it.
	/// </summary>
	private bool HandleRepeatButton(InputEvent __event, Vector2 __pos)
	{
		bool __inside = false;
		bool __down = false; // *local to the method*
		
		if (__event == InputEvent.Hold || __event == InputEvent.Down)
		{
			if (IsInsideButton(__pos))
			{
				__down = true;
				__inside = true;
			}
		}

		// Changed - state updated.
		if (_down != __down)
		{
			// A change in either direction updates the sprite and fires, so a property handler
			// gets true on press and false on release; staying down fires on every further event.
			_down = __down;
			UpdateState();
			LaunchHandler();
		}
		else
		{
			// If state has not changed
			if (_down)
			{
				// But we are still down - fire again
				LaunchHandler();
			}
		}
		
		return __inside;
	}

	/// <summary>
	/// Calls the function handler first, then the property handler with _down; current is set only
	/// for the duration of these calls.
	/// </summary>
	public void LaunchHandler()
	{
		_current = this;
		
		if (_functionHandler != null)
		{
			_functionHandler();
		}

		if (_propertyHandler != null)
		{
			_propertyHandler(_down);
		}
		
		_current = null;
	}

	/// <summary>
	/// Tests a screen point against the button's clickable rectangle after projection through the
	/// chosen camera.
	/// </summary>
	private bool IsInsideButton(Vector2 __coord)
	{
		// Caches the bounds calculations per frame.
		if (_boundsFrame != InputController.Instance.frame)
		{
			// Four local corners of the clickable rectangle are moved to world space and then to
			// screen space, so rotation and scale are taken into account.
			Vector3 __bl = transform.TransformPoint(_offset);
			Vector3 __tl = transform.TransformPoint(_offset + (Vector2.right * _size.x));
			Vector3 __br = transform.TransformPoint(_offset + (Vector2.up * _size.y));
			Vector3 __tr = transform.TransformPoint(_offset + _size);

			__bl = __cam.WorldToScreenPoint(__bl);
			__tl = __cam.WorldToScreenPoint(__tl);
			__br = __cam.WorldToScreenPoint(__br);
			__tr = __cam.WorldToScreenPoint(__tr);
			
			// The axis-aligned screen rectangle that encloses all four projected corners; with
			// rotation it covers more than the button itself.
			_screenBounds.x = Mathf.Min(__bl.x, Mathf.Min(__tl.x, Mathf.Min(__br.x, __tr.x)));
			_screenBounds.y = Mathf.Min(__bl.y, Mathf.Min(__tl.y, Mathf.Min(__br.y, __tr.y)));
			_screenBounds.width = Mathf.Max(__bl.x, Mathf.Max(__tl.x, Mathf.Max(__br.x, __tr.x))) - _screenBounds.x;
			_screenBounds.height = Mathf.Max(__bl.y, Mathf.Max(__tl.y, Mathf.Max(__br.y, __tr.y))) - _screenBounds.y;
			
			_boundsFrame = InputController.Instance.frame;
		}

		if (_screenBounds.Contains(__coord))
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Draws the clickable area in the editor with the same choice of override or default sprite,
	/// and the same size-override scaling, as SetState.
	/// </summary>
	protected void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;

		Vector2 __boundsOffset = Vector2.zero;
		Vector2 __boundsSize = Vector2.zero;

		if (_useClickableAreaOverride)
		{
			__boundsOffset.x = _clickableAreaOverride.x;
			__boundsOffset.y = _clickableAreaOverride.y;

			__boundsSize.x = _clickableAreaOverride.width;
			__boundsSize.y = _clickableAreaOverride.height;
		}
		else if (spriteSet != null)
		{
			SpriteSet.Sprite __sprite = spriteSet.FindByGUID(defaultGUID);

			if (__sprite != null)
			{
				__boundsOffset.x = __sprite.padding.x;
				__boundsOffset.y = __sprite.padding.y;

				__boundsSize.x = __sprite.pixelSize.x;
				__boundsSize.y = __sprite.pixelSize.y;
			}
		}

		if (_useSizeOverride)
		{
			__boundsOffset.x *= _sizeOverride;
			__boundsOffset.y *= _sizeOverride;
			
			__boundsSize.x *= _sizeOverride;
			__boundsSize.y *= _sizeOverride;
		}
		
		Vector3 __bl = transform.TransformPoint(__boundsOffset);
		Vector3 __tl = transform.TransformPoint(__boundsOffset + (Vector2.right * __boundsSize.x));
		Vector3 __br = transform.TransformPoint(__boundsOffset + (Vector2.up * __boundsSize.y));
		Vector3 __tr = transform.TransformPoint(__boundsOffset + __boundsSize);

		Gizmos.DrawLine(__bl, __tl);
		Gizmos.DrawLine(__bl, __br);
		
		Gizmos.DrawLine(__br, __tr);
		Gizmos.DrawLine(__tr, __tl);
	}

	/// <summary>
	/// Replaces only the function handler; a property handler bound from the handler text stays
	/// active.
	/// </summary>
	public void SetHandler(FunctionDelegate __functionHandler)
	{
		_functionHandler = __functionHandler;
	}

	/// <summary>
	/// Setting this changes the sprite shown but does not call LaunchHandler.
	/// </summary>
	public bool down
	{
		get
		{
			return _down;
		}
		set
		{
			if (_down != value)
			{
				_down = value;

				UpdateState();
			}
		}
	}

	/// <summary>
	/// Depth is the z of the position in the sprite camera's local space; offset.z is always 0, so
	/// it adds nothing.
	/// </summary>
	public void CacheDepth()
	{
		_cachedDepth = SpriteCamera.WorldToLocalPosition(transform.position).z + offset.z;
	}
	
	/// <summary>
	/// Pseudo-Depth of object, used for sorting in InputController
	/// </summary>
	/// <value>The depth.</value>
	public float depth
	{
		get
		{
			return _cachedDepth;
		}
	}

	/// <summary>
	/// Exposes the inherited sprite set through ISprite.
	/// </summary>
	SpriteSet ISprite.spriteSet
	{
		get { return spriteSet;  }
		set { spriteSet = value;  }
	}
}
