using UnityEngine;
using ValneZo;

/// <summary>
/// Tracks one finger at a time: the first Down (or Hold, unless requireTouchDown) inside its bounds
/// claims that touch index, and every later event of that finger is consumed until Up.
/// </summary>
public class InputJoystick : MonoBehaviour, IInputDepth 
{
	// external things
	public SpriteImage background;
	public SpriteImage hat;	// the moving-around bit;
	
	// parameters
	public string eventHandler = string.Empty;
	public AnimationCurve responseCurve;
	public enum Direction { Horizontal, Vertical, Both };
	public Direction direction = Direction.Both;
	public float distance = 100;	// distance away from center that you can current go
	
	public bool requireTouchDown;	// do we grab the joystick from a finger down event, or a hold one too
	public bool moveToInitialTouch;	// does the whole joystick move to wherever first touch is?
	public bool keepPos;	// if moveToInitialTouch is set, then we don't move back to origin each time we touch down
	public bool resetOnRelease;	// does the joystick move back to origin on touch up

	private int _boundsFrame;
	private Rect _screenBounds; // a calculated bounds for this frame
	private Vector2 _centerPos;	// the calculated, corrected center point for this frame
	private Rect _joystickArea;

	// internal use
	public Vector2 _size = new Vector2(100, 40); 
	public Vector3 _offset = Vector2.zero; // Offset of the collider
	private int _inputIndex = -1;	// index of currently matched input
	
	public Vector2 _minEdgeDistance = new Vector2(150, 150);

	private Camera __cam;
	private float __scale = 1;

	private Vector2 _input = Vector2.zero;
	public Vector2 input {
		get { return _input; }
	}

	public void OnEnable()
	{
		SpriteCamera c = SpriteCamera.Instance;
		if (c != null)
		{
			__cam = c.camera;
			// On low-resolution cameras the minimum edge distance is halved, so 150 becomes 75
			// pixels.
			__scale = c.isLowResolution ? 0.5f : 1;
		}			
		else
			__cam = Camera.main;

		if (__cam == null)
			Debug.LogWarning("No camera to calculate screenrect: " + this.gameObject.name);

		InputController.Instance.Register(HandleInput, this);
		// Forget any finger held before the disable so the next touch can claim the joystick.
		_inputIndex = -1;
	}

	private void OnDisable()
	{
		InputController.Instance.Deregister(HandleInput);
	}

	private Vector3 _backgroundStartPos;
	private Vector3 _hatStartPos;
	private void Start()
	{
		_backgroundStartPos = background.transform.localPosition;
		_hatStartPos = hat.transform.localPosition;
	}

	private bool HandleInput(InputEventData __event)
	{
		int inputIndex = __event.index;

		// Events from other fingers are declined so other handlers can take them.
		if (_inputIndex >= 0 && _inputIndex != inputIndex)
			return false;

		if (_inputIndex < 0)
		{
			bool touchCondition = __event.type == InputEvent.Down;
			if (!requireTouchDown)
				touchCondition |= __event.type == InputEvent.Hold;

			// IsInsideButton refreshes _screenBounds for this frame, so it must run before
			// _joystickArea is copied from it below.
			if (touchCondition && IsInsideButton(__event.pos))
			{
				_inputIndex = inputIndex;

				// if we move the joystick to initial touch, we need to recalculate the screen area to drag in
				if (moveToInitialTouch)
				{
					// With keepPos the center and area from the previous touch are reused once set and the
					// background stays put.
					if (!keepPos || _joystickArea.width <= 0)
					{
						_centerPos = __event.pos;

						// make sure the joystick center doesn't move beyond where the top left area is
						_centerPos.x = Mathf.Max(_minEdgeDistance.x * __scale, __event.pos.x);
						_centerPos.y = Mathf.Max(_minEdgeDistance.y * __scale, __event.pos.y);

						// Square drag area of 2 * distance pixels; center (200, 300) with distance
						// 100 spans x 100..300, y 200..400.
						_joystickArea.xMin = _centerPos.x - distance;
						_joystickArea.xMax = _centerPos.x + distance;
						_joystickArea.yMin = _centerPos.y - distance;
						_joystickArea.yMax = _centerPos.y + distance;

						Vector3 worldPos = __cam.ScreenToWorldPoint(_centerPos);
						Vector3 localPos = background.transform.parent.InverseTransformPoint(worldPos);
						localPos.z = background.transform.localPosition.z;

						background.transform.localPosition = localPos;
					}
				}
				// otherwise just use screen bounds so it's the touch position relative to the whole screen between -1 and 1
				else
				{
					_joystickArea = _screenBounds;

					_centerPos = new Vector2(_joystickArea.xMin + (_joystickArea.width / 2), _joystickArea.yMin + (_joystickArea.height / 2));
				}

				return true;
			}
			else		// keep the event if it's outside our area (since it may be gesture input) - else launch joystick movement which probably does nothing
			{
				return false;
			}
		}
		else
		{
			if (__event.type == InputEvent.Hold)
			{
				// get the input relative to the joystick area - it can only go outside the joystick area if the joystick resets to position in the middle
				float horiz = Mathf.InverseLerp(_joystickArea.xMin, _joystickArea.xMax, __event.pos.x) * 2 - 1;
				float vert = Mathf.InverseLerp(_joystickArea.yMin, _joystickArea.yMax, __event.pos.y) * 2 - 1;

				// filter x and y directions if we're meant to not have horizontal or vertical input - also revert input to base point so it doesn't ever trigger both methods
				if (direction == Direction.Vertical)
				{
					horiz = 0;				
					__event.pos.x = _centerPos.x;
				}
				else if (direction == Direction.Horizontal)
				{
					vert = 0;
					__event.pos.y = _centerPos.y;
				}

				// clamp the hat to the joystick area (or the screen area if it's the right size)
				if (!moveToInitialTouch)
				{
					// Only in this mode is the area the hat's limit; the moved-background case
					// clamps in local space below.
					__event.pos.x = Mathf.Clamp(__event.pos.x, _joystickArea.xMin, _joystickArea.xMax);
					__event.pos.y = Mathf.Clamp(__event.pos.y, _joystickArea.yMin, _joystickArea.yMax);
				}

				// The curve shapes magnitude only, clamped to 0..1, then the sign is put back:
				// -0.5 with curve(0.5)=0.25 gives -0.25. Mathf.Sign(0) is 1, so a zero axis
				// outputs +curve(0).
				float horizCurve = Mathf.Clamp01(responseCurve.Evaluate(Mathf.Abs(horiz)));
				float vertCurve = Mathf.Clamp01(responseCurve.Evaluate(Mathf.Abs(vert)));

				// launch input event
				Vector2 outVec = new Vector2(horizCurve * Mathf.Sign(horiz), vertCurve * Mathf.Sign(vert));
				// Stored before dispatch so a handler reading input sees this frame's value.
				_input = outVec;
				if (!string.IsNullOrEmpty(eventHandler))
					EventDispatcher.SendEvent(eventHandler, this);

				// move to new touch pos
				Vector3 worldPos = __cam.ScreenToWorldPoint(__event.pos);
				Vector3 localPos = hat.transform.parent.InverseTransformPoint(worldPos);

				// clamp hat position to background area if the background has moved
				if (moveToInitialTouch)
				{
					Vector3 backgroundPos = background.transform.localPosition;
					// distance doubles as a local-space radius here, keeping the hat in a square
					// around the background.
					localPos.x = Mathf.Clamp(localPos.x, backgroundPos.x - distance, backgroundPos.x + distance);
					localPos.y = Mathf.Clamp(localPos.y, backgroundPos.y - distance, backgroundPos.y + distance);
				}

				localPos.z = hat.transform.localPosition.z;
				hat.transform.localPosition = localPos;
			}
			else if (__event.type == InputEvent.Up)
			{
				_inputIndex = -1;
				
				if (resetOnRelease)
				{
					background.transform.localPosition = _backgroundStartPos;
					hat.transform.localPosition = _hatStartPos;
				}
				else
				{
					// Without reset the hat snaps to the background's current spot, keeping its
					// original z.
					Vector3 localPos = background.transform.localPosition;
					localPos.z = _hatStartPos.z;
					hat.transform.localPosition = localPos;
				}

				// Zeroed without dispatching an event, so listeners only see the release by
				// reading input.
				_input = Vector2.zero;
			}

			return true;
		}
	}

	// used to test. Utilizes the world size relative to its parent. Put this on top of a sprite
    private bool IsInsideButton(Vector2 __coord) 
	{
		// Bounds are recomputed at most once per InputController frame; the box spans the four
		// corners, so rotation makes it larger than the sprite.
		if (_boundsFrame != InputController.Instance.frame)
		{
			Vector3 bl = transform.BottomLeftPosition(_offset);
	        Vector3 br = transform.BottomRightPosition(_size, _offset);
	        Vector3 tl = transform.TopLeftPosition(_size, _offset);
	        Vector3 tr = transform.TopRightPosition(_size, _offset);

			_screenBounds.x = Mathf.Min(bl.x, Mathf.Min(br.x, Mathf.Min(tl.x, tr.x)));
			_screenBounds.y = Mathf.Min(bl.y, Mathf.Min(br.y, Mathf.Min(tl.y, tr.y)));
			_screenBounds.width = Mathf.Max(bl.x, Mathf.Max(br.x, Mathf.Max(tl.x, tr.x))) - _screenBounds.x;
			_screenBounds.height = Mathf.Max(bl.y, Mathf.Max(br.y, Mathf.Max(tl.y, tr.y))) - _screenBounds.y;

			_boundsFrame = InputController.Instance.frame;
		}
		

		if (_screenBounds.Contains(__coord)) 
		{
            return true;
        }
        return false;
    }

    // draws the placeholder image
    protected void OnDrawGizmos() 
	{
        Gizmos.color = Color.yellow;
        GizmoUtility.DrawSquare(transform, _size, _offset);
    }

    private float _cachedDepth;
    /// <summary>
    /// Must be called after a spriteparallax layer changes value
    /// </summary>
    public void CacheDepth()
    {
        // Offset z is added so the collider offset also shifts input priority.
        _cachedDepth = SpriteCamera.WorldToLocalPosition(transform.position).z + _offset.z;
    }

    /// <summary>
    /// cached depth determins which input item first catches
    /// </summary>
    public float depth { get { return _cachedDepth; } }	
}
