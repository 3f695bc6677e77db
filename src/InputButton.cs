/*
 * Makes a GameObject act as a screen-space button. While it is enabled and not deactivated, it
 * registers HandleInput with InputController and tests each event position against a square,
 * circle or polygon hit area, clipped by a parent ClipRegion. It then runs one of four state
 * machines chosen by type. State changes go through the down property into UpdateState, which
 * tints an IColorable, picks a SpriteImage animation and switches the optional state GameObjects.
 * Update calls UpdateState every frame, and that call clears the hover flag, so hover lasts only
 * while Hover events keep arriving.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using ValneZo;

[ExcludeFromHandlerList]
public class InputButton : DebugMonoBehaviour, ValneZo.IColorable, ValneZo.ISizable, ValneZo.IInputDepth
{

	// Animations
	public GameObject activeUp;
	/// <summary>
	/// Each state object is paired with a delay in seconds; a delay above zero only postpones
	/// switching the object on, while switching off is always immediate (see SetActive).
	/// </summary>
	public float activeUpAfter = 0;
	public GameObject activeDown;
	public float activeDownAfter = 0;
	public GameObject hover;
	public float hoverAfter = 0;
	public GameObject deactivated;
	public float deactivatedAfter = 0;
	/// <summary>
	/// Assigned in OnEnable, preferring the SpriteCamera singleton's camera and falling back to
	/// Camera.main.
	/// </summary>
	private Camera _cam;

	/** Store an array of objects associated with this button.
	 * @warning Use thiscarefully. If your data wont be available on hotload, etc use something else to identfy an object. */
	public object data;

	public ButtonType type = ButtonType.Toggle;
	public ButtonShape shape;
	/// <summary>
	/// Backing field for down; write through the property so UpdateState runs on a change.
	/// </summary>
	private bool _down = false;
	/// <summary>
	/// For Toggle it grows by one in each UpdateState while down; for OneShot by one per Hold
	/// inside; for Repeat by one per event while held.
	/// </summary>
	private int _downFrames;

	/**
	 * If ignoreInput is true the button will be "as transparent for input"
	 */
	private bool _ignoreInput;

	//	CONTROL VARIABLES
	private bool _isPressing = false;
	public delegate void BoolPropertyDelegate(bool _value);

	/** Toggle "Child buttons should be updated on resize".
	 * Used to update size and offset from attached component that implement ISizable. */
	public bool updateSizeFromComponent = false;
	/// <summary>
	/// Written only by CacheDepth, so depth reads 0 until that is called.
	/// </summary>
	private float _cachedDepth;

	/** @deprecated use cancelDragThreshold */
	[System.Obsolete("Use cancelDragThreshold (Vector2)")]
	public float cancelOnDragThreshold = 0.0f;
	/// <summary>
	/// Per-axis drag limit measured in fractions of screen width; an axis set to 0 never cancels.
	/// Example: (0.05, 0) on a 1000 px wide screen cancels after 51 px of horizontal drag and
	/// ignores vertical drag.
	/// </summary>
	[SerializeField]
	private Vector2 _cancelDragThreshold;

	/// <summary>
	/// Looked up in Awake and again in every OnEnable; UpdateState skips tinting while it is null.
	/// </summary>
	private ValneZo.IColorable _colorable;
	private SpriteImage _animatable;
	public Color imageClrDeactivated = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
	public Color imageClrDown = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
	public Color imageClrHover = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
	/// <summary>
	/// Captured from the colorable in Awake when tintImage is set, or given through
	/// SetImageColorUp; used for the up state.
	/// </summary>
	private Color _imageClrUp;
	public bool tintImage = true;
	/// <summary>
	/// if input is eaten no other view will be able to use it
	/// </summary>
	public bool eatInput = true;

	/// <summary>
	/// Invert tint state when down
	/// </summary>
	public bool reverseTint = false;

	/// <summary>
	/// Toggle "a button of type Repeat requires that button was pressed down within button dimensions."
	/// </summary>
	public bool repeatRequiresDownInButtonArea = false;

	/// <summary>
	/// Toggle "Repeat continues on a release until new input".
	/// </summary>
	public bool repeatStopOnRelease = false;

	/// <summary>
	/// Read once in Start and split on dots with empty parts dropped: three parts mean
	/// "GameObjectName.ComponentType.Member" (instance), two mean "TypeName.Member" (static). A
	/// namespaced type therefore changes the part count, e.g. "A.B.C" is always read as an instance
	/// handler.
	/// </summary>
	public string handler = string.Empty;
	/// <summary>
	/// Bound to a bool property setter; LaunchHandler passes it the new down value.
	/// </summary>
	private BoolPropertyDelegate _propertyHandler;

	/// <summary>
	/// When non-empty, LaunchHandler sends this event name through EventDispatcher with the button
	/// as argument.
	/// </summary>
	public string eventHandler = string.Empty;

	/** The handler is called when the button receives input */
	public delegate void FunctionDelegate();
	private FunctionDelegate _functionHandler;
	/// <summary>
	/// Non-null only while LaunchHandler or LaunchCancelHandler runs, so handlers can ask which
	/// button fired them.
	/// </summary>
	private static InputButton _current;

	/// <summary>
	/// Nearest ClipRegion among the parents, found in Start; when present, points outside it never
	/// count as inside the button.
	/// </summary>
	private ClipRegion _clipRegion;

	/// <summary>
	/// Index of the input event that owns the current press, or -1 when none; OneShot and Repeat
	/// ignore events with any other index while it is set.
	/// </summary>
	private int _inputIndex = -1;
	private Vector2 _inputPositionCurrentDelta = Vector2.zero;
	/// <summary>
	/// Group returned by Register; decides which Deregister overload DeregisterInput uses.
	/// </summary>
	private InputGroup _inputGroup;

	[SerializeField]
	private bool _isDeactivated;
	private Vector2 _startInputPosition;
	private Vector2 _previousInputPosition;
	private Vector2 _inputPositionDelta;
	private Vector2 _currentInputPosition;
	/// <summary>
	/// Lets isDeactivated, DeregisterInput and OnDestroy know whether HandleInput is currently
	/// registered.
	/// </summary>
	private bool _isInputRegistered;

	/// <summary>
	/// Acts only on a real change. In play mode it deregisters when deactivated and registers again
	/// only if the component is enabled; in edit mode it only stores the flag, leaving registration
	/// to OnEnable.
	/// </summary>
	public bool isDeactivated
	{
		get
		{
			return _isDeactivated;
		}
		set
		{
			if( _isDeactivated != value )
			{
				_isDeactivated = value;
				if( Application.isPlaying )
				{
					if( _isDeactivated )
					{
						if( _isInputRegistered )
						{
							DeregisterInput();
						}
					}
					else
					{
						if( !_isInputRegistered && enabled )
						{
							RegisterInput();
						}
					}
				}
			}
		}
	}

	public int downFrames
	{
		get
		{
			return _downFrames;
		}
	}

	public bool ignoreInput
	{
		get
		{
			return _ignoreInput;
		}

		set
		{
			_ignoreInput = value;
		}
	}

	/// <summary>
	/// Raised by LaunchCancelHandler when a OneShot press ends outside the button and outside any
	/// ClipRegion.
	/// </summary>
	private event System.Action<InputButton> _cancelHandler;

	[SerializeField]
	private Vector2 _size = new Vector2( 100, 40 );
	[SerializeField]
	private Vector3 _offset = Vector2.zero;
	/// <summary>
	/// Press position divided by Screen.width, taken on Down by the Toggle and OneShot handlers;
	/// drag cancel compares later positions against it.
	/// </summary>
	private Vector2 _cancelOnDragReference = Vector2.zero;

	/**
	* The size of the button.
	*/
	public Vector2 size
	{
		get { return _size; }
		set { _size = value; }
	}

	/** Offsets the button in its local space. */
	public Vector3 offset
	{
		get { return _offset; }
		set { _offset = value; }
	}

	/// <summary>
	/// ISizable member; returns offset unchanged.
	/// </summary>
	public Vector3 actualOffset
	{
		get
		{
			return this.offset;
		}
	}

	public Vector3 localPosition
	{
		get { return this.transform.localPosition; }
		set { this.transform.localPosition = value; }
	}

	public Vector3 localEulerAngles
	{
		get { return this.transform.localEulerAngles; }
		set { this.transform.localEulerAngles = value; }
	}

	public Vector3 localScale
	{
		get { return this.transform.localScale; }
		set { this.transform.localScale = value; }
	}

	/// <summary>
	/// IColorable member that reads and writes imageClrDown, the down-state tint, not the color
	/// currently shown.
	/// </summary>
	public Color color
	{
		get { return this.imageClrDown; }
		set { this.imageClrDown = value; }
	}

	/**
	 * Set image color up
	 */
	public void SetImageColorUp( Color __color )
	{
		_imageClrUp = __color;
	}

	/// <summary>
	/// UpdateState runs only when the value changes, so writing the same value does not restyle the
	/// button.
	/// </summary>
	public bool down
	{
		get { return _down; }
		set
		{
			if( _down != value )
			{
				_down = value;
				UpdateState();
			}
		}
	}

	public bool isToggled
	{
		get { return this.down; }
		set { this.down = value; }
	}

	/// <summary>
	/// Migrates the obsolete scalar: if it is nonzero and the vector is still zero, both axes take
	/// its value and the scalar is reset to 0, so this happens once. Example: cancelOnDragThreshold
	/// 0.1 becomes (0.1, 0.1).
	/// </summary>
	public Vector2 cancelDragThreshold
	{
		get
		{
			if( cancelOnDragThreshold != 0.0f && _cancelDragThreshold.EqualsVector( Vector2.zero ) )
			{
				_cancelDragThreshold.x = cancelOnDragThreshold;
				_cancelDragThreshold.y = cancelOnDragThreshold;
				cancelOnDragThreshold = 0;
			}

			return _cancelDragThreshold;
		}

		set
		{
			_cancelDragThreshold = value;
		}
	}

	public int inputIndex
	{
		get { return _inputIndex; }
	}

	/**
	 * The delta of the current processing input event and the last one.
	 *
	 * @remark It needs to be multiplied by the screen width.
	 */
	public Vector2 inputPositionCurrentDelta
	{
		get { return _inputPositionCurrentDelta; }
		set { _inputPositionCurrentDelta = value; }
	}


	public Vector2 inputPositionDelta
	{
		get { return _inputPositionDelta; }
		set { _inputPositionDelta = value; }
	}

	public Vector2 previousInputPosition
	{
		get { return _previousInputPosition; }
		set { _previousInputPosition = value; }
	}

	public Vector2 currentInputPosition
	{
		get { return _currentInputPosition; }
		set { _currentInputPosition = value; }
	}

	/**
	 * Something like fake down.
	 *
	 * @warning This is overriden pretty soon by the normal input.
	 */
	public void StartDown( int inputIndex )
	{
		// Claims the press for the given input index so OneShot and Repeat accept only that
		// pointer; the explicit UpdateState restyles even when down was already true.
		_inputIndex = inputIndex;
		down = true;
		UpdateState();
	}

	public void ClearInputIndex()
	{
		_inputIndex = -1;
	}

	/// <summary>
	/// See _current: null outside handler calls.
	/// </summary>
	public static InputButton current
	{
		get { return _current; }
	}

	//Unity methods
	protected void Awake()
	{
		// The up color is captured here only, before any tint is applied; OnEnable repeats the
		// lookups but not this capture.
		_colorable = this.GetInterfaceComponent<ValneZo.IColorable>();
		_animatable = GetComponent<SpriteImage>();

		if( _colorable != null && tintImage == true )
		{
			_imageClrUp = _colorable.color;
		}
	}

	protected void OnEnable()
	{
		_colorable = this.GetInterfaceComponent<ValneZo.IColorable>();
		_animatable = GetComponent<SpriteImage>();

		// Prefers the SpriteCamera singleton's camera over Camera.main.
		SpriteCamera _spriteCamera = SingletonMonoBehaviour<SpriteCamera>.Instance;
		if( _spriteCamera != null )
		{
			_cam = _spriteCamera.camera;
		}
		else
		{
			_cam = Camera.main;
		}

		if( _cam == null )
		{
			Debug.LogWarning( "No camera to calculate screenrect: " + gameObject.name );
		}

		// A deactivated button stays unregistered until isDeactivated is cleared.
		if( isDeactivated == false )
		{
			RegisterInput( );
		}

		// Drops any pointer ownership left over from before the disable.
		_inputIndex = -1;
	}

	private void RegisterInput()
	{
		// First tries a group tied to this GameObject; only if that returns null does it register
		// without a group. The flag is set in both cases.
		_inputGroup = InputController.Instance.Register( HandleInput, this, gameObject );
		Log( this + " registering input to input group" );
		if( _inputGroup == null )
		{
			Log( this + " registering input" );
			InputController.Instance.Register( HandleInput, this );
		}

		_isInputRegistered = true;
	}

	private void DeregisterInput()
	{
		// Uses the overload that matches how RegisterInput succeeded, and clears the flags only on
		// success, so a flag still set afterwards is reported as an error.
		bool success;
		if( _inputGroup != null )
		{
			success = InputController.Instance.Deregister( HandleInput, _inputGroup );
			if( success )
			{
				Log( this + " deregistering input from input group" );
				_inputGroup = null;
				_isInputRegistered = false;
			}
		}
		else
		{
			success = InputController.Instance.Deregister( HandleInput );
			if( success )
			{
				Log( this + " deregistering input" );
				_isInputRegistered = false;
			}
		}

		if( _isInputRegistered )
		{
			Debug.LogError( "Could not deregister input", this );
		}
	}

	protected void OnDisable()
	{
		Log( this + " ondisable" );
		// Runs before OnDestroy, so this is the normal point where input is released.
		DeregisterInput();
	}

	protected void OnDestroy()
	{
		Log( this + " OnDestroy" );
		// OnDisable has already run for an enabled component, so a flag still set here means
		// deregistration failed or the component was registered while disabled.
		if( _isInputRegistered )
		{
			Debug.LogError( this + " - " + transform + " parent: " + transform.parent + " Could not deregister input, was enabled? " + enabled, this );
		}
	}

	/** This isn't used any more. */
	public void ReRegisterInputHandlers()
	{
		Debug.LogWarning( "TODO: ReRegisterInputHandlers REMOVE THIS CALL! No longer in use" );
	}

	/** This isn't used any more. */
	public void RegisterInputHandlers()
	{
		Debug.LogWarning( "TODO: RegisterInputHandlers REMOVE THIS CALL! No longer in use" );
	}

	// Handle hotloading here if a handler is defined in the inspector
	protected void Start()
	{
		// Binds the inspector handler string by reflection (see handler); an empty string leaves
		// only the code-set delegate and eventHandler.
		if( string.IsNullOrEmpty( handler ) == false )
		{
			char[] separators = new char[] { '.' };
			string[] strings = handler.Split( separators, System.StringSplitOptions.RemoveEmptyEntries );

			if( strings.Length == 3 )
			{
				string goname = strings[0].Trim();
				string scriptName = strings[1].Trim();
				string member = strings[2].Trim();

				SetupInstanceHandler( goname, scriptName, member );
			}
			else if( strings.Length == 2 )
			{
				string scripttype = strings[0].Trim();
				string member = strings[1].Trim();

				SetupStaticHandler( scripttype, member );
			}
			else
			{
				Debug.LogWarning( "Handler on " + gameObject.name + " has invalid format." );
			}
		}

		// Looked up here rather than in Awake, so IsInsideButton applies no clipping before Start
		// has run.
		_clipRegion = gameObject.GetComponentInParents<ClipRegion>();

		// Applies the initial visuals, including any down value set by the handler setup.
		UpdateState();
	}

	private void SetupStaticHandler( string __scriptType, string __member )
	{
		// Type.GetType with a bare type name searches only the calling assembly and mscorlib, so
		// types in other assemblies need an assembly-qualified name.
		System.Type scriptType = System.Type.GetType( __scriptType );
		if( scriptType == null )
		{
			Debug.LogWarning( "Unable to find script " + __scriptType + " - cannot use handler" );
			return;
		}

		// Only public static members are considered here.
		MemberInfo[] members = scriptType.GetMember( __member, BindingFlags.Public | BindingFlags.Static );
		if( members.Length == 0 )
		{
			Debug.LogWarning( "Unable to find member " + __member + " on " + scriptType + " - cannot use handler." );
			return;
		}

		for( int i = 0; i < members.Length; i++ )
		{
			MemberInfo member = members[i];

			// Accepts only a property whose setter takes one bool. If it also has a getter, the
			// property's current value becomes the button's down state, which goes through the
			// down setter and UpdateState.
			if( member.MemberType == MemberTypes.Property )
			{
				PropertyInfo property = scriptType.GetProperty( __member );
				MethodInfo setterInfo = property.GetSetMethod();
				ParameterInfo[] parameters = setterInfo.GetParameters();

				if( parameters.Length != 1 )
				{
					continue;
				}

				if( parameters[0].ParameterType != typeof(bool) )
				{
					continue;
				}

				_propertyHandler = (BoolPropertyDelegate)System.Delegate.CreateDelegate( typeof(BoolPropertyDelegate), null, setterInfo );

				MethodInfo getInfo = property.GetGetMethod();
				if( getInfo != null )
				{
					down = (bool)getInfo.Invoke( null, null );
					// - but is this quite right..? It forces the toggle-logic,
					//  which is wrong if the object wants to use a repeat button and has an initial state of automatic actions
					//	(and/or if it is a normal state button? Not sure..). If not, the toggle is forced to trigger at
					//	least one time (but with done flags, less likely to trigger)
				}
			}
			else if( member.MemberType == MemberTypes.Method )
			{
				// Binds the parameterless overload; the target is null because the method is
				// static.
				MethodInfo methodInfo = scriptType.GetMethod( __member, new System.Type[] { } );
				_functionHandler = (FunctionDelegate)System.Delegate.CreateDelegate( typeof(FunctionDelegate), null, methodInfo );
			}
		}

		if( _functionHandler == null && _propertyHandler == null )
		{
			Debug.LogWarning( "Could not find static method or property of type bool with name: " + __member );
		}

		// Pushes the button's down value back into the property so both sides agree after setup.
		if( _propertyHandler != null )
		{ // force re-evaluation in case the object has changed state
			_propertyHandler( down );
		}
	}

	private void SetupInstanceHandler( string __goName, string __scriptType, string __member )
	{
		// GameObject.Find matches by name and only finds active objects.
		GameObject go = GameObject.Find( __goName );
		if( go == null )
		{
			Debug.LogWarning( "Unable to find GameObject: " + __goName + " - cannot use handler." );
			return;
		}

		Component comp = go.GetComponent( __scriptType );
		if( comp == null )
		{
			Debug.LogWarning( "Unable to find script on " + __goName + ": " + __scriptType + " - cannot use handler" );
			return;
		}

		// Default binding flags return public instance and static members; the delegates below are
		// bound to comp as target.
		MemberInfo[] members = comp.GetType().GetMember( __member );
		if( members.Length == 0 )
		{
			Debug.LogWarning( "Unable to find member " + handler + " - cannot use handler." );
			return;
		}

		for( int i = 0; i < members.Length; i++ )
		{
			MemberInfo member = members[i];

			if( member.MemberType == MemberTypes.Property )
			{
				PropertyInfo property = comp.GetType().GetProperty( __member );
				MethodInfo setterInfo = property.GetSetMethod();
				ParameterInfo[] parameters = setterInfo.GetParameters();

				if( parameters.Length != 1 )
				{
					continue;
				}

				if( parameters[0].ParameterType != typeof(bool) )
				{
					continue;
				}

				// The setter delegate is bound to comp, so every launch writes that component's
				// property.
				_propertyHandler = (BoolPropertyDelegate)System.Delegate.CreateDelegate( typeof(BoolPropertyDelegate), comp, setterInfo );

				MethodInfo getInfo = property.GetGetMethod();
				if( getInfo != null )
				{
					down = (bool)getInfo.Invoke( comp, null );
					// - but is this quite right..? It forces the toggle-logic,
					//  which is wrong if the object wants to use a repeat button and has an initial state of automatic actions
					//	(and/or if it is a normal state button? Not sure..). If not, the toggle is forced to trigger at
					//	least one time (but with done flags, less likely to trigger)
				}
			}
			else if( member.MemberType == MemberTypes.Method )
			{
				MethodInfo methodInfo = comp.GetType().GetMethod( __member, new System.Type[] { } );
				_functionHandler = (FunctionDelegate)System.Delegate.CreateDelegate( typeof(FunctionDelegate), comp, methodInfo );
			}
		}

		if( _functionHandler == null && _propertyHandler == null )
		{
			Debug.LogWarning( "Could not find instance method or property of type bool with name: " + __member );
		}

		if( _propertyHandler != null )
		{ // force re-evaluation in case the object has changed state
			// Pushes the button's down value back into the property so both sides agree after
			// setup.
			_propertyHandler( down );
		}
	}

	protected void Update()
	{
		// When enabled, size and offset follow the ISizable on this object every frame.
		if( updateSizeFromComponent )
		{
			GetSizeFromComponent();
		}

		UpdateState();
	}

	/// <summary>
	/// Tint and animation use the priority deactivated &gt; hover &gt; down/up. The state
	/// GameObjects are switched independently, so hover and activeUp can be on together. Ends by
	/// clearing hover and cancelling a deactivated press.
	/// </summary>
	private void UpdateState()
	{
		//	colorable component (old)
		if( tintImage && isDeactivated && _colorable != null )
		{
			_colorable.color = imageClrDeactivated;
		}

		//	colorable component (old)
		else if( tintImage && isHovering && _colorable != null )
		{
			_colorable.color = imageClrHover;
		}

		//	colorable component (old)
		else if( tintImage && _colorable != null )
		{
			// reverseTint swaps the colors through XOR: down=false with reverseTint=true gives
			// imageClrDown; down=true with reverseTint=true gives the up color.
			_colorable.color = (this.down ^ reverseTint) ? imageClrDown : _imageClrUp;
		}

		//	new animatable system
		if( _animatable != null )
		{
			if( isDeactivated )
			{
				// Animation names are plain strings the SpriteImage must contain: "deactivated",
				// "hover", "down" and "up".
				_animatable.currentAnimationByName = "deactivated";
			}
			else if( isHovering )
			{
				_animatable.currentAnimationByName = "hover";
			}
			else
			{
				_animatable.currentAnimationByName = this.down ? "down" : "up";
			}
		}

		if( hover != null )
		{
			SetActive( hover, isHovering, hoverAfter );
		}

		if( activeUp != null )
		{
			SetActive( activeUp, down == false, activeUpAfter );
		}

		if( activeDown != null )
		{
			SetActive( activeDown, down, activeDownAfter );
		}

		if( deactivated != null )
		{
			SetActive( deactivated, isDeactivated, deactivatedAfter );
		}
		// Hover therefore shows only in the UpdateState after a Hover event; the next frame
		// without one falls back to the up/down look.
		if( isHovering )
		{
			isHovering = false;
		}
		if( isDeactivated )
		{
			// Cancel writes down=false, which re-enters UpdateState at most once because the
			// setter acts only on a change; the return skips the frame count.
			Cancel();
			return;
		}

		if( type == ButtonType.Toggle && down )
		{
			// Counts frames, not events, while a Toggle stays on.
			_downFrames++;
		}
	}

	void SetActive( GameObject buttonState, bool isActive, float delay )
	{
		// A positive delay postpones only activation, through a coroutine; deactivation, or a zero
		// delay, switches at once, and only when the active state differs.
		if( delay > 0 && isActive )
		{
			StartCoroutine( SetGameobjectActiveRecursively( buttonState, isActive, delay ) );
		}
		else
		{
			if( buttonState.IsActive() != isActive )
			{
				ValneZo.GameObjectUtility.SetActive( buttonState, isActive );
			}
		}
	}

	public System.Collections.IEnumerator SetGameobjectActiveRecursively( GameObject buttonState, bool isActive, float delay )
	{
		// The active state is checked again after the wait, so nothing changes if the object
		// already matches.
		yield return new WaitForSeconds(delay);
		if( buttonState.IsActive() != isActive )
		{
			ValneZo.GameObjectUtility.SetActive( buttonState, isActive );
		}
	}

	public void Cancel()
	{
		// Does not clear _inputIndex; the OneShot and Repeat handlers release ownership
		// themselves.
		_isPressing = false;
		down = false;
		_downFrames = 0;
	}

	public bool HandleInput( InputEventData __event )
	{
		// Ignored input changes no state and is never eaten, so it passes to other views.
		if( ignoreInput )
		{
			return false;
		}

		// A button scaled to zero drops its press but still runs the handler for its type below.
		if( this.localScale.EqualsVector( Vector3.zero ) )
		{
			Cancel();
		}

		bool eaten = false;
		switch( type )
		{
			case ButtonType.Toggle:
				eaten = HandleToggleButton( __event.type, __event.pos );
				break;
			case ButtonType.OneShot:
				eaten = HandleOneShotButton( __event.type, __event.pos );
				break;
			case ButtonType.OneShotImmediate:
				eaten = HandleOneShotImmediateButton( __event.type, __event.pos );
				break;
			case ButtonType.Repeat:
				eaten = HandleRepeatButton( __event.type, __event.pos );
				break;
		}


		// The type handler has already updated state here; this only decides whether other views
		// may still see the event.
		if( eatInput == false || isDeactivated )
		{
			return false;
		}

		return eaten;
	}

	private bool _isHovering;
	public bool isHovering
	{
		get { return _isHovering; }
		set
		{
			_isHovering = value;
		}
	}

	/// <summary>
	/// The state flips on Up only when the press started inside and was not cancelled by dragging
	/// past cancelDragThreshold or by any event outside the area, which clears _isPressing.
	/// Example: Down inside, Hold inside, Up inside flips off→on and launches the handler with
	/// down=true.
	/// </summary>
	private bool HandleToggleButton( InputEvent __event, Vector2 __pos )
	{
		bool eventUsed = false;
		bool switchState = false;

		if( IsInsideButton( __pos ) )
		{
			if( __event == InputEvent.Down )
			{
				_isPressing = true;
				eventUsed = true;
				// Both axes are divided by the width, so thresholds are fractions of screen width
				// on x and y alike.
				_cancelOnDragReference = __pos / Screen.width; // ScreenX; Need to work in % of width !
			}
			else if( __event == InputEvent.Hold )
			{
				Vector2 delta = (__pos / Screen.width) - _cancelOnDragReference;

				if( (cancelDragThreshold.x > 0.0f && Mathf.Abs( delta.x ) > cancelDragThreshold.x) ||
					( (cancelDragThreshold.y > 0.0f && Mathf.Abs( delta.y ) > cancelDragThreshold.y) ) )
				{
					_isPressing = false;
				}

				eventUsed = _isPressing;
			}
			else if (__event == InputEvent.Up) {
				if( _isPressing ) {
					_isPressing = false;
					switchState = true;
					eventUsed = true;
				}
			}
			else if (__event == InputEvent.Hover) {
				eventUsed = true;
				isHovering = true;
			}
		}
		else
		{
			_isPressing = false;
		}

		if( switchState )
		{
			down = !down;
			// After a flip the frame count restarts: 1 when turned on, 0 when turned off.
			_downFrames = ( down ) ? 1 : 0;
			LaunchHandler();
		}

		if( switchState )
		{
			UpdateState();
		}

		return eventUsed;
	}

	/**
	 * Works exactly like Unitys Buttons
	 *   - button down within button area + release within button area = click
	 *   - button down within button area + release outside button area = no click and a cancel
	 *   - button down within button area + drag outside button area + release outside button area = no click and a cancel
	 *   - button down within button area + drag outside button area + release within button area = click
	 *
	 * Exceptions:
	 *   If ClipRegion is assigned the area of the ClipRegion counts as area to trigger the button.
	 */
	private bool HandleOneShotButton( InputEvent __event, Vector2 __pos )
	{
		// Events from another pointer are ignored while one pointer owns the press.
		int inputIndex = InputController.Instance.currentEvent.index;
		if( _inputIndex >= 0 && _inputIndex != inputIndex )
		{
			return false;
		}

		bool handled = false;
		bool cancel = false;
		bool localDown = false;
		if( down )
		{
			// While held, a Hold event is tested against the drag threshold first, then the button
			// area, then the ClipRegion; staying inside the ClipRegion keeps the press alive even
			// outside the button.
			if( __event == InputEvent.Hold )
			{
				Vector2 delta = (__pos / Screen.width) - _cancelOnDragReference;
				if( (cancelDragThreshold.x > 0.0f && Mathf.Abs( delta.x ) > cancelDragThreshold.x) ||
					( (cancelDragThreshold.y > 0.0f && Mathf.Abs( delta.y ) > cancelDragThreshold.y) ) )
				{
					cancel = true;
				}
				else if( IsInsideButton( __pos ) )
				{
					localDown = true;
					handled = true;
					_downFrames++;
				}
				else if( _clipRegion != null && _clipRegion.IsInside( __pos ) )
				{
					localDown = true;
					handled = true;
					_downFrames++;
				}
				else
				{
					cancel = true;
				}
			}
			else if( __event == InputEvent.Up )
			{
				// Up outside the button marks a cancel; Up inside leaves cancel false, which the
				// release step below treats as a click.
				if( IsInsideButton( __pos ) == false )
				{
					cancel = true;
				}
			}
		}

		if( __event == InputEvent.Down )
		{
			// Down inside claims the pointer and resets the drag reference and frame count; Down
			// outside with no owner leaves everything as it was.
			if( IsInsideButton( __pos ) )
			{
				localDown = true;
				handled = true;
				_inputIndex = inputIndex;
				_cancelOnDragReference = __pos / Screen.width;
				_downFrames = 0;
			}

			if( _inputIndex < 0 )
			{
				return false;
			}
		}

		// Hover returns early, so it never changes down or ownership.
		if( __event == InputEvent.Hover )
		{
			if( IsInsideButton( __pos ) )
			{
				handled = true;
				isHovering = true;
			}

			return handled;
		}

		// Any event that does not keep localDown true releases the button. Trace: Down inside sets
		// down; Hold inside keeps it; Up inside gives localDown=false and cancel=false, so
		// LaunchHandler runs and ownership is cleared.
		if( localDown != down )
		{
			down = localDown;
			UpdateState();

			if( down == false && localDown == false )
			{ // input ended inside button
				if( cancel == false )
				{
					LaunchHandler();
					_inputIndex = -1;
				}
				else
				{ // outside
					// A cancelled release inside the ClipRegion only drops ownership; the cancel
					// handler fires only when the pointer is also outside the region.
					if( _clipRegion != null && _clipRegion.IsInside( __pos ) )
					{
						_inputIndex = -1;
					}
					else
					{
						LaunchCancelHandler();
						_inputIndex = -1;
					}
				}
			}
		}

		return handled;
	}

	private bool HandleOneShotImmediateButton( InputEvent __event, Vector2 __pos )
	{
		// Losing focus releases the button without calling the handler.
		if( __event == InputEvent.LostFocus )
		{
			down = false;
			return false;
		}

		bool handled = false;
		bool localDown = false;
		if( down )
		{
			// A held press survives only Hold events inside the area; any other event, including
			// Up, releases it silently.
			if( __event == InputEvent.Hold && IsInsideButton( __pos ) )
			{
				localDown = true;
				handled = true;
			}
		}
		else if( __event == InputEvent.Down )
		{
			if( IsInsideButton( __pos ) )
			{
				localDown = true;
				handled = true;
			}
		}
		else if( __event == InputEvent.Hover )
		{
			if( IsInsideButton( __pos ) )
			{
				handled = true;
				isHovering = true;
			}
		}

		if( localDown != down )
		{
			down = localDown;
			UpdateState();

			// The handler fires once, at the moment of the press, not on release.
			if( down && localDown )
			{ // input started inside button
				LaunchHandler();
			}
		}

		return handled;
	}

	private bool HandleRepeatButton( InputEvent __event, Vector2 __pos )
	{
		int inputIndex = InputController.Instance.currentEvent.index;
		if( _inputIndex >= 0 && _inputIndex != inputIndex )
		{
			return false;
		}

		// The deltas are computed from down before this event updates it, so the first event after
		// a press (downFrames 0) sets the start point. Example: start (100, 200), now (130, 190)
		// gives inputPositionDelta (30, -10).
		previousInputPosition = currentInputPosition;
		currentInputPosition = InputController.Instance.currentEvent.pos;
		if( type == ButtonType.Repeat )
		{
			if( down )
			{
				if( downFrames == 0 )
				{
					_inputPositionDelta = Vector2.zero;
					_inputPositionCurrentDelta = Vector2.zero;
					previousInputPosition = currentInputPosition;
					_startInputPosition = currentInputPosition;
				}
				else
				{
					_inputPositionCurrentDelta = currentInputPosition - previousInputPosition;
					_inputPositionDelta = currentInputPosition - _startInputPosition;
				}
			}
			else
			{
				previousInputPosition = Vector2.zero;
				currentInputPosition = Vector2.zero;
				_inputPositionCurrentDelta = Vector2.zero;
				_inputPositionDelta = Vector2.zero;
			}
		}

		bool handled = false;
		bool localDown = false;
		// In this mode nothing starts until a Down lands inside the area; other events are ignored
		// and not eaten.
		if( repeatRequiresDownInButtonArea && _inputIndex < 0 )
		{
			if( __event == InputEvent.Down && IsInsideButton( __pos ) )
			{
				localDown = true;
				handled = true;
				_inputIndex = inputIndex;
			}

			if( _inputIndex < 0 )
			{
				return false;
			}
		}

		if( __event == InputEvent.Hold || __event == InputEvent.Down )
		{
			// With repeatStopOnRelease a Hold or Down keeps the button pressed wherever the
			// pointer is; otherwise leaving the area releases it.
			if( IsInsideButton( __pos ) || repeatStopOnRelease )
			{
				localDown = true;
				handled = true;
				_inputIndex = inputIndex;
			}
			else
			{
				_inputIndex = -1;
			}
		}
		else if( __event == InputEvent.Hover )
		{
			if( IsInsideButton( __pos ) )
			{
				handled = true;
				isHovering = true;
			}
		}
		else
		{
			// Events other than Hold, Down and Hover, such as Up, release pointer ownership.
			_inputIndex = -1;
		}

		// The handler runs on every change (press and release, with the property setter receiving
		// the new value) and on every later event while held, which produces the repeat; a new
		// press restarts the count at 0.
		if( down != localDown )
		{
			down = localDown;
			if( down )
			{
				_downFrames = 0;
			}

			UpdateState();
			LaunchHandler();
		}
		else
		{
			if( down )
			{
				_downFrames += 1;

				LaunchHandler();
			}
		}

		if( __event == InputEvent.Up )
		{
			// Up always ends the press after the handler calls above, through the down setter.
			_downFrames = 0;
			down = false;
		}

		return handled;
	}

	public void LaunchHandler()
	{
		// Call order: function delegate, then property setter with the current down value, then
		// the named event.
		_current = this;

		if( _functionHandler != null )
		{
			_functionHandler();
		}

		if( _propertyHandler != null )
		{
			_propertyHandler( down );
		}

		if( string.IsNullOrEmpty( eventHandler ) == false )
		{
			EventDispatcher.SendEvent( eventHandler, this );
		}

		_current = null;
	}

	private void LaunchCancelHandler()
	{
		_current = this;

		if( _cancelHandler != null )
		{
			_cancelHandler( this );
		}

		_current = null;
	}

	public bool IsInsideButton( Vector2 __coord )
	{
		// Clipping is tested first, so a ClipRegion can only shrink the hit area.
		if( IsOutsideClipRegion( __coord ) )
		{
			return false;
		}

		switch( shape )
		{
			case ButtonShape.Square:
				return transform.IsScreenPointInsideSquare( _size, _offset, __coord );
			case ButtonShape.Circle:
				return transform.IsScreenPointInsideCircle( _size, _offset, __coord );
			// A polygon with no vertices is treated as a square using size and offset.
			case ButtonShape.Polygon:
				//assume square if vertices arnt defined
				if( edgeVertices.Count == 0)
				{
					return transform.IsScreenPointInsideSquare( _size, _offset, __coord );
				}
				else
				{
					return IsScreenPointInsidePolygon( this.transform, edgeVertices, __coord );
				}
			default:
				return false;
		}
	}

	/// <summary>
	/// Even-odd test: counts the polygon edges, converted to screen space with the last vertex
	/// joined back to the first, that MathEx.LineIntersection reports as crossing the line from
	/// __pos to (3000, 0); an odd count means inside. Example: 3 crossings inside, 2 outside.
	/// </summary>
	public static bool IsScreenPointInsidePolygon( Transform transform, List<Vector2> vertices, Vector2 __pos )
	{
		//perform a line intersection test to find number of intersections
		Vector2 hitR = Vector2.right * 3000f;
		int intersections = 0;
		for( int i=0;i<vertices.Count;i++ )
		{
			// Wraps to close the outline: with 4 vertices, edge 3 joins vertex 3 to vertex 0.
			int index = ( i + 1 ) % vertices.Count;
			Vector2 vertToTest1 = transform.LocalToScreenPoint( vertices[i] );
			Vector2 vertToTest2 = transform.LocalToScreenPoint( vertices[index] );
			if( MathEx.LineIntersection( vertToTest1, vertToTest2, __pos, hitR ) )
			{
				intersections++;
			}
		}
		// An empty vertex list gives 0 crossings and so counts as outside.
		return ( intersections % 2 == 1 );
    }

	private bool IsOutsideClipRegion( Vector2 __coord )
	{
		// Without a ClipRegion nothing counts as outside.
		return _clipRegion != null && _clipRegion.IsInside( __coord ) == false;
	}

	/// <summary>
	/// Polygon vertices in the button's local space; when empty, both hit-testing and gizmos use
	/// the square.
	/// </summary>
	private List<Vector2> edgeVertices = new List<Vector2>();
	protected void OnDrawGizmos()
	{
		// Draws the hit area in the editor with the same shape choice as IsInsideButton.
		Gizmos.color = Color.yellow;

		switch( shape )
		{
			case ButtonShape.Square:
				GizmoUtility.DrawSquare( transform, size, offset );
				break;
			case ButtonShape.Circle:
				GizmoUtility.DrawCircle( transform, size, offset );
				break;
			case ButtonShape.Polygon:
				// use edgeVertices : List<Vector2>
				if( edgeVertices.Count == 0 )
				{
					GizmoUtility.DrawSquare( transform, size, offset );
				}
				else
				{
					GizmoUtility.DrawPolygon( this.transform, edgeVertices );
				}
				break;
		}
	}

	/// <summary>
	/// Hit-area shapes; Polygon falls back to Square when there are no vertices.
	/// </summary>
	public enum ButtonShape
	{
		Square,
		Circle,
		Polygon,
	}

	/// <summary>
	/// Press behaviors: Toggle flips on release, Repeat fires while held, OneShot fires on release
	/// inside, OneShotImmediate fires on press.
	/// </summary>
	public enum ButtonType
	{
		Toggle,
		Repeat,
		OneShot,
		OneShotImmediate,
	}

	/// <summary>
	/// Replaces the function handler, including one bound from the handler string in Start; the
	/// property handler and eventHandler are kept.
	/// </summary>
	public void SetHandler( FunctionDelegate __functionHandler )
	{
		_functionHandler = __functionHandler;
	}

	public void RemoveHandler()
	{
		// Clears only the function handler; a bound property setter and eventHandler still run.
		_functionHandler = null;
	}

	public void SetCancelHandler( System.Action<InputButton> _handler )
	{
		// Replaces all cancel subscribers; use AddCancelHandler to keep the existing ones.
		_cancelHandler = _handler;
	}

	public void AddCancelHandler( System.Action<InputButton> _handler )
	{
		_cancelHandler += _handler;
	}

	public void RemoveCancelHandler( System.Action<InputButton> _handler )
	{
		_cancelHandler -= _handler;
	}

	public void CacheDepth()
	{
		// Depth is the z in SpriteCamera local space plus offset.z; it is not refreshed when the
		// button moves, so call this again after moving it.
		_cachedDepth = SpriteCamera.WorldToLocalPosition( transform.position ).z + this.offset.z;
	}

	public float depth
	{
		get { return _cachedDepth; }
	}

    //hotloading
    public void GetSizeFromComponent()
    {
        // Copies size and actualOffset from the ISizable found on this GameObject; does nothing
        // when none is found.
        ValneZo.ISizable ComponentSize = gameObject.GetInterfaceComponent<ValneZo.ISizable>(this);
        if (ComponentSize != null)
        {
            this.size = ComponentSize.size;
            this.offset = ComponentSize.actualOffset;
        }
    }
}
