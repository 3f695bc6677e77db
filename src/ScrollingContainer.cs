/*
 * Implements a drag-to-scroll container. Pointer drags move the container transform, and after
 * release Update keeps it moving with inertia and friction, pulls it back inside its bounds and
 * can snap it to a grid. OnEnable registers two handlers with InputController. OnInput tracks one
 * pointer index from a Down inside the click area. OnInputSink, registered at a depth offset from
 * this component, reports whether that same pointer's events are eaten. Update also applies
 * mouse-wheel steps and timed tweens set by ScrollToPosition; while a tween target is set, it runs
 * instead of the inertia code. Listeners follow movement through onStartScroll, onScroll,
 * onInputStopped and onScrollingStopped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ValneZo;

public class ScrollingContainer : StretchableBehaviour, IPivot, IInputDepth
{
	/// <summary>
	/// SNAP_ACCELERATION is added to the velocity, per second, toward the nearest snap point. Once
	/// within 5 units of that point, scrolling stops if the speed is below SNAP_AT_SPEED.
	/// </summary>
	private const float SNAP_ACCELERATION = 2000.0f;
	private const float SNAP_AT_SPEED = 500.0f;
	
	/// <summary>
	/// Horizontal zeroes the y of each drag delta and Vertical zeroes the x. The field's default
	/// value 0 matches neither, so it lets a drag move both axes.
	/// </summary>
	public enum ScrollDirection
	{
		Horizontal = 1,
		Vertical,
	}
	
    public Transform container;
    public ScrollDirection direction;
	
	/// <summary>
	/// Per-axis bounds for container.localPosition. Update pulls the container back when it is
	/// outside them, and StopScrolling and ScrollToPosition clamp to them.
	/// </summary>
	[SerializeField] private Vector2 _containerMinPos;
	[SerializeField] private Vector2 _containerMaxPos;
	
	[SerializeField] private bool _stopIfOutsideClickArea;
	
	/// <summary>
	/// Index of the tracked pointer; -1 means none, and only then does Update run tweens or
	/// inertia.
	/// </summary>
	private int _inputIndex = -1;
	
	private ClipRegion _clipRegion;
	
	/// <summary>
	/// Spacing between snap points on each axis; zero on both axes turns snapping off. A zero on
	/// only one axis makes that axis snap to containerMinPos.
	/// </summary>
	public Vector2 containerComponentsDistance;
	
	/// <summary>
	/// When both _targetStart and _target equal zero, Update treats it as no tween pending.
	/// </summary>
	private Vector3 _targetStart;
	private Vector2 _target;
	
	private Vector3 _startDragPos = Vector3.zero;
	private Vector2 _prevDragPos = Vector2.zero;
	
	private bool _isScrolling;
	
	private Vector2 _scrollVelocity = Vector2.zero;
    public float maxScrollSpeed = 10000.0f;
    public float arriveDistance = 500.0f;
    public float falloffFactor = 0.1f;
	
	/// <summary>
	/// Sum of drag deltas since Down. Update fires onStartScroll once its squared length exceeds
	/// 10, which is about 3.2 units.
	/// </summary>
	private Vector2 _totalScrollDistance;
	
	private InputGroup _inputGroup;
	
	public event Action<Vector2> onInputStopped;	
	public event Action onStartScroll;
	public event Action<Vector2> onScrollingStopped;
	public event Action<Vector2> onScroll;
	
	private InputGroup _inputGroupSink;
	/// <summary>
	/// Added to this component's depth to give the sink handler its depth.
	/// </summary>
	public float inputSinkOffset = 1.1f;
	public bool isEatInput = true;
	
	public Vector2 containerMinPos
	{
		get { return _containerMinPos; }
		set { _containerMinPos = value; }
	}
	
	public Vector2 containerMaxPos
	{
		get { return _containerMaxPos; }
		set { _containerMaxPos = value; }
	}
	
	public bool stopIfOutsideClickArea
	{
		get { return _stopIfOutsideClickArea; }
		set { _stopIfOutsideClickArea = value; }
	}
	
	public void OnEnable()
	{
        // If registering with the gameObject returns null, the handler is registered without it
        // and no group is kept. OnDisable then deregisters by handler alone.
        _inputGroup = InputController.Instance.Register(OnInput, this, gameObject);

        if (_inputGroup == null)
            InputController.Instance.Register(OnInput, this);

        _inputGroupSink = InputController.Instance.Register(OnInputSink, new InputSinkDepthCalculator(inputSinkOffset, this), gameObject);

        if (_inputGroupSink == null)
            InputController.Instance.Register(OnInputSink, new InputSinkDepthCalculator(inputSinkOffset, this));
	}
    
    public void OnDisable()
    {
		if (_inputGroup != null)
		{
       		InputController.Instance.Deregister(OnInput, _inputGroup);
			_inputGroup = null;
		}
		else
		{
			InputController.Instance.Deregister(OnInput);
		}

		if (_inputGroupSink != null)
		{
			InputController.Instance.Deregister(OnInputSink, _inputGroupSink);
			_inputGroupSink = null;
		}
		else
		{
			InputController.Instance.Deregister(OnInputSink);
		}
		
        // Clearing the pointer, velocity and scrolling flag makes a re-enabled container start
        // idle.
        _inputIndex = -1;
		
		_scrollVelocity = Vector2.zero;
		
		_isScrolling = false;
    }
	
	public void Start()
	{
		_clipRegion = gameObject.GetComponentInParentsOrSelf<ClipRegion>();
		Stretch();
	}
	
	/// <summary>
	/// To be called if the input sink element (eg an ObjectModal) wants to close, and we want this scrolling container to no longer detect any input.
	/// </summary>
	public void ClearInput()
	{
		_inputIndex = -1;
	}
	
	private bool OnInputSink(InputEventData data)
	{
		int index = data.index;
		
		// Only events of the pointer this container tracks are considered; for those, isEatInput
		// is the answer.
		if (!(_inputIndex >= 0 && _inputIndex == index))
			return false;
		
		return isEatInput;
	}
	
	private bool OnInput(InputEventData data)
	{
        InputEvent eventType = data.type;
        Vector2 pos = data.pos;
        int index = data.index;
		
		// While a pointer is tracked, events from any other pointer are ignored.
		if (_inputIndex >= 0 && _inputIndex != index)
			return false;

		// Drag deltas are taken in this transform's local space, while the click-area test uses
		// the screen position.
		Vector2 v = transform.ScreenToLocalPoint(pos);
		bool isInsideClickArea = IsInsideClickArea(pos);
		
		switch(_inputIndex < 0)
		{
			case true:
				// Down only starts tracking and records the start point. It returns false like
				// every other path in OnInput, and onStartScroll waits for movement in Update.
				if (eventType == InputEvent.Down && isInsideClickArea)
				{
					_isScrolling = false;
					_totalScrollDistance = Vector2.zero;
					_startDragPos = v;
					_inputIndex = index;
				
					_prevDragPos = v;
					
					return false;
				}
				
				return false;
			
			case false:
				switch(eventType)
				{
					case InputEvent.Hold:
						// Leaving the area releases the pointer but keeps _scrollVelocity, so
						// inertia carries on.
						if (stopIfOutsideClickArea && !isInsideClickArea)
						{
							Stop();
							return false;
						}
							
						Vector2 dragDelta = v - _prevDragPos;
						switch(direction)
						{
							case ScrollDirection.Horizontal:
								dragDelta.y = 0;
								break;
							
							case ScrollDirection.Vertical:
								dragDelta.x = 0;
								break;
						}
						
						// Velocity moves halfway toward the frame's drag speed. For example, with
						// a velocity of 0 and a drag of 10 units in 0.02 s (500/s), the new
						// velocity is 250. A zero deltaTime skips this to avoid dividing by zero.
						if (Time.deltaTime > float.Epsilon)
							_scrollVelocity = Vector2.Lerp(_scrollVelocity, dragDelta / Time.deltaTime, 0.5f);
						
						// The drag is applied unclamped, so the container can go past its bounds
						// until it is released.
						container.localPosition += (Vector3)dragDelta;
						_totalScrollDistance += dragDelta;
						
						FireOnScroll(_scrollVelocity);
						
						_prevDragPos = v;
					break;
					
					// Release keeps the current velocity, which Update then uses for inertia.
					case InputEvent.Up:
						Stop();
						
						return false;
				}
			break;
		}
		
		return false;
	}
	
	/// <summary>
	/// Only clears the tracked pointer; velocity and any tween are left as they are.
	/// </summary>
	public void Stop()
	{
		_inputIndex = -1;
		
		FireOnInputStopped();
	}

    public void CancelInput()
    {
        Stop();
    }

    private float _mouseScrollSpeed;
    public float mouseScrollSpeed
    {
        set { _mouseScrollSpeed = value; }
        get { return _mouseScrollSpeed; }
    }
	
	protected void Update()
	{
        // The wheel works only when a ClipRegion was found and the mouse is inside it. It always
        // moves along y by _mouseScrollSpeed over 0.2 s. If a tween is pending, it steps from
        // _target so that repeated ticks add up.
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll != 0.0f && _clipRegion != null && _clipRegion.IsInside(Input.mousePosition))
        {
            if (_target.EqualsVector(Vector2.zero))
		    {
                ScrollToPosition((Vector2)(container.localPosition + Mathf.Sign(scroll) * _mouseScrollSpeed * -Vector3.up), 0.2f);
		    }
		    else
		    {
                ScrollToPosition(_target + Mathf.Sign(scroll) * _mouseScrollSpeed * -Vector2.up, 0.2f);
		    }
        }
		
		if (_inputIndex >= 0)
		{
			if (!_isScrolling && _totalScrollDistance.sqrMagnitude > 10.0f)
			{
				FireOnStartScroll();
				_isScrolling = true;
			}
		}
		else
		{
			if (!_target.EqualsVector(Vector2.zero) || !_targetStart.EqualsVector(Vector3.zero))
			{
				TweenToTarget();
			}
			else
			{
				// destination is the position clamped into bounds; velocity is zeroed on each axis
				// that is out of bounds.
				Vector2 localPosition = container.localPosition;
				
				// Check for outside of container
	            Vector2 destination = localPosition;
	            if (localPosition.x > containerMaxPos.x)
	            {
	                destination.x = containerMaxPos.x;
	                _scrollVelocity.x = 0;
	            }
				
	            if (localPosition.y > containerMaxPos.y)
	            {
	                destination.y = containerMaxPos.y;
	                _scrollVelocity.y = 0;
	            }
				
	            if (localPosition.x < containerMinPos.x)
	            {
	                destination.x = containerMinPos.x;
	                _scrollVelocity.x = 0;
	            }
				
	            if (localPosition.y < containerMinPos.y)
	            {
	                destination.y = containerMinPos.y;
	                _scrollVelocity.y = 0;
	            }
				
				// More than 5 units out of bounds: spring back. Speed grows with distance, dist /
				// arriveDistance * maxScrollSpeed, capped at maxScrollSpeed; for example 100 / 500
				// * 10000 = 2000. Each axis is then limited so that one frame covers at most 1/1.3
				// of the remaining gap. Below speed 10, or within 1 unit, StopScrolling places the
				// container at destination.
				if (Vector2.SqrMagnitude(destination - localPosition) > 5 * 5)
				{
					_scrollVelocity = Vector2.zero;
	
					Vector2 delta = destination - localPosition;
					float distance = arriveDistance;
					
					const float deccelerationDistance = 1.0f;
					float speed = maxScrollSpeed;
					
					float dist = delta.magnitude;
					
					if (dist > deccelerationDistance)
					{
						float rampedSpeed = dist / distance * speed;
						float clampedSpeed = Mathf.Min(speed, rampedSpeed);
						
						Vector2 dir = (delta) / dist;
						_scrollVelocity = dir * clampedSpeed;
						
						Vector2 rescale = (delta) / 1.3f / Time.deltaTime;
						float xAbsRescale = Mathf.Abs(rescale.x);
						float yAbsRescale = Mathf.Abs(rescale.y);
						_scrollVelocity.x = Mathf.Clamp(_scrollVelocity.x, -xAbsRescale, xAbsRescale);
						_scrollVelocity.y = Mathf.Clamp(_scrollVelocity.y, -yAbsRescale, yAbsRescale);
						
						if (_scrollVelocity.sqrMagnitude < 100.0f)
						{
							StopScrolling(destination);
						}
					}
					else
					{
						StopScrolling(destination);
					}
				}
				else
				{
					
					// Inertia path. Speed is capped at maxScrollSpeed, then falloffFactor removes
					// a fraction each frame; with 0.1, 1000 becomes 900. This decay depends on
					// frame rate.
					float mag = _scrollVelocity.magnitude;
					
					// Clamp the speed
					if (mag > maxScrollSpeed)
					{
						_scrollVelocity = _scrollVelocity / mag * maxScrollSpeed;
						mag = maxScrollSpeed;
					}
					
					// Apply the friction force to inject slowing. Heavier the faster magnitude it currently is.
					_scrollVelocity -= _scrollVelocity * falloffFactor;
					mag -= mag * falloffFactor;
					
					// If we have snapping, move towards the snap target
					if	(containerComponentsDistance != Vector2.zero)
					{
						Vector2 snapTarget = SnapTarget(destination) - (Vector2)container.localPosition;
						_scrollVelocity += snapTarget.normalized * SNAP_ACCELERATION * Time.deltaTime;
		                if (snapTarget.sqrMagnitude < 5 * 5)
		                {
		                    if (_scrollVelocity.sqrMagnitude < SNAP_AT_SPEED * SNAP_AT_SPEED)
		                        StopScrolling (destination);
		                }
					}
					// If no snapping and too slow, just stop
					else if	(mag <= 1.0f)
					{
						StopScrolling(container.localPosition);
					}
				}
				
                // Integrates the velocity for this frame, including any value zeroed by
                // StopScrolling above.
                container.localPosition += (Vector3)(_scrollVelocity * Time.deltaTime);
                
				// onScroll fires on each frame with motion; the first frame at zero velocity fires
				// onScrollingStopped once.
				if (!_scrollVelocity.EqualsVector(Vector2.zero))
				{
					FireOnScroll(_scrollVelocity);
				}
				else if (_isScrolling)
				{
					_isScrolling = false;
					FireOnScrollingStopped();
				}
			}
		}
	}
	
	private void FireOnScroll(Vector2 scrollVelocity)
	{
		if (onScroll != null)
			onScroll(scrollVelocity);
	}
	
	private void FireOnStartScroll()
	{
		if (onStartScroll != null)
			onStartScroll();
	}

	private void FireOnScrollingStopped()
	{
		if (onScrollingStopped != null)
				onScrollingStopped (_startDragPos - transform.localPosition);
	}

	private void FireOnInputStopped()
	{
		if (onInputStopped != null)
		    onInputStopped (_startDragPos - transform.localPosition);
	}
	
	/// <summary>
	/// Progress is elapsed time divided by scroll time, and a zero scroll time finishes at once;
	/// 0.1 s into a 0.2 s tween gives 0.5. On completion the target fields return to their
	/// sentinels, so Update goes back to the inertia path.
	/// </summary>
	private void TweenToTarget()
	{
		_scrollVelocity = Vector3.zero;
		
		float now = Time.time;
		float timeMoved = now - _targetStartTime;
		float pathMoved = _targetScrollTime == 0.0f ? 1.0f : timeMoved / _targetScrollTime;
		
		FireOnScroll(_scrollVelocity);
		
		container.TweenLocalPosition(_targetStart, _target, pathMoved, _targetTweenType);
		
		if (pathMoved >= 1.0f)
		{
			StopScrolling(container.localPosition);
			_target = Vector3.zero;
			_targetStartTime = -1;
			_targetScrollTime = -1;
			_targetStart = Vector3.zero;
			
			FireOnScrollingStopped();
		}
	}

	/// <summary>
	/// Clamps into bounds, rounds with Support.SnapRound and keeps z. It zeroes velocity and fires
	/// onScrollingStopped only if the position actually changed.
	/// </summary>
	private void StopScrolling(Vector2 __localPosition)
	{
        Vector3 pos = container.localPosition;
        __localPosition.x = Mathf.Clamp (__localPosition.x, containerMinPos.x, containerMaxPos.x);
        __localPosition.y = Mathf.Clamp (__localPosition.y, containerMinPos.y, containerMaxPos.y);
        
        // Snap to pixels
        __localPosition = Support.SnapRound(__localPosition, 2, 2, 1);
        
        pos.x = __localPosition.x;
        pos.y = __localPosition.y;
        
        _scrollVelocity = Vector2.zero;

        if (pos != container.localPosition)
        {
            container.localPosition = pos;
            FireOnScrollingStopped();
        }
	}
	
	/// <summary>
	/// Reused buffer, refilled by CalculateSnapPositions on every Snap call.
	/// </summary>
	private readonly List<float> _snapPositions = new List<float>(20);
	
	#region IPivot methods

	private float _targetScrollTime = -1;
	
	public TweenType _targetTweenType = TweenType.EaseEnd;
	private float _targetStartTime = -1;
	
	#endregion

	/******************
	 * PUBLIC METHODS *
	 ******************/
	#region Public methods
	
	public void ScrollToPosition(Vector2 __target, float __scrollTime)
	{
		// The target is clamped when requested, and the start is taken from the current position.
		__target.x = Mathf.Clamp (__target.x, containerMinPos.x, containerMaxPos.x);
		__target.y = Mathf.Clamp (__target.y, containerMinPos.y, containerMaxPos.y);
		_target = __target;
		_targetStart = container.localPosition;
	
		_targetStartTime = Time.time;
		_targetScrollTime = __scrollTime;
	}
	
	#endregion
	
	#region Snap functions
	
	/************
	 * Snapping *
	 ************/
	private Vector2 SnapTarget (Vector2 __targetPos)
	{
		__targetPos = SnapHorizontally (__targetPos);
		__targetPos = SnapVertically (__targetPos);
		return __targetPos;
	}
	
	private Vector2 SnapHorizontally(Vector2 __targetPos)
	{
		return new Vector2 (Snap(containerComponentsDistance.x, containerMinPos.x, containerMaxPos.x, __targetPos.x), __targetPos.y);
	}
	
	private Vector2 SnapVertically(Vector2 __targetPos)
	{
		return new Vector2 (__targetPos.x, Snap(containerComponentsDistance.y, containerMinPos.y, containerMaxPos.y, __targetPos.y));
	}
	
	/// <summary>
	/// Equal bounds give minPos. Otherwise it builds the grid from minPos in steps of
	/// componentDistance up to maxPos and picks the nearest point; a tie keeps the lower one. For
	/// example, spacing 100 with bounds -300..0 gives -300, -200, -100, 0, so -140 snaps to -100. A
	/// non-positive spacing gives minPos.
	/// </summary>
	private float Snap(float componentDistance, float minPos, float maxPos, float localPosition)
	{
		if (Mathf.Abs(minPos - maxPos) < float.Epsilon)
			return minPos;
		
		if (componentDistance > 0)
		{
			List<float> snapPositions = CalculateSnapPositions(_snapPositions, componentDistance, minPos, maxPos);
			
			float bestDiff = float.MaxValue;
			int bestFitIndex = -1;
			for(int i = 0; i < snapPositions.Count; ++i)
			{
				float x = snapPositions[i];
				float diff = Mathf.Abs(x - localPosition);
				if (diff < bestDiff)
				{
					bestDiff = diff;
					bestFitIndex = i;
				}
			}
			
			return snapPositions[bestFitIndex];
		}
		
		return minPos;
	}
	
	private static List<float> CalculateSnapPositions(List<float> positions, float componentDistance, float minPos, float maxPos)
	{
		positions.Clear();
		// Steps the parameter copy of minPos. When the range is not a multiple of the spacing,
		// maxPos itself is not a snap point.
		for(; minPos <= maxPos && componentDistance > 0; minPos += componentDistance)
		{
			positions.Add(minPos);
		}
		return positions;
	}
	
	#endregion
	
	/// <summary>
	/// Inside the ClipRegion (when there is one) and within this component's sized square on
	/// screen.
	/// </summary>
	private bool IsInsideClickArea(Vector2 __coord)
	{
		if (IsOutsideClipRegion(__coord))
			return false;

		return transform.IsScreenPointInsideSquare(size, actualOffset, __coord);
	}

	private bool IsOutsideClipRegion(Vector2 __coord)
	{
        return _clipRegion != null && !_clipRegion.IsInside(__coord);
	}
	
	#region Public methods
	
	public void MoveToMinPos()
	{
		PositionContainer(containerMinPos);
	}
	
	public void MoveToMaxPos()
	{
		PositionContainer(containerMaxPos);
	}
	
	/// <summary>
	/// Sets x and y directly, with no clamping, and keeps z; pending tweens and velocity are left
	/// as they are.
	/// </summary>
	public void PositionContainer(Vector2 __newPos)
	{
		var localPos = container.localPosition;
		localPos.x = __newPos.x;
		localPos.y = __newPos.y;
		container.localPosition = localPos;
		
		FireOnScrollingStopped();
	}
	
	#endregion

	#region IInputDepth implementation

	private float _cachedDepth;
	/// <summary>
	/// Camera-local z plus offset.z. depth returns 0 until this has been called.
	/// </summary>
	public void CacheDepth()
	{
        _cachedDepth = SpriteCamera.WorldToLocalPosition(transform.position).z + offset.z;
	}
	
	public float depth
	{
		get { return _cachedDepth; }
	}
	
	#endregion

	/// <summary>
	/// Reports another IInputDepth's depth plus a fixed offset. It reads that depth only when
	/// CacheDepth runs, so the wrapped object must be cached first for the value to be current.
	/// </summary>
	private class InputSinkDepthCalculator : ValneZo.IInputDepth
	{
		private ValneZo.IInputDepth _depthCalculator;
		private float _depthOffset;
		private float _cachedDepth;
		
		public InputSinkDepthCalculator(float __depthOffset, ValneZo.IInputDepth __depthCalculator)
		{
			_depthCalculator = __depthCalculator;
			_depthOffset = __depthOffset;
		}
			
		public void CacheDepth()
		{
			_cachedDepth = _depthCalculator.depth + _depthOffset;
		}
		
		public float depth
		{
			get { return _cachedDepth; }
		}
	}
}
