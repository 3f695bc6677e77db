/*
 * A touch or mouse button that tracks one input index from a Down inside its square or circle area
 * until that input ends. OnEnable registers OnInput as a default handler with InputController, and
 * OnDisable removes it. A tracked input is routed to Press, then Hold or Drag on each later event,
 * and ends in Release or CancelDrag; Finish resets the tracking state. The callbacks report each
 * stage, and depth sets where the button falls in the controller's handler order.
 */
using System;
using UnityEngine;
using ValneZo;

public class InputButtonTest : MonoBehaviour, IInputDepth
{
    [SerializeField]
    Vector2 _size;

    [SerializeField]
    Vector3 _offset;

    [SerializeField]
    InputButton.ButtonShape _shape;

    [SerializeField]
    bool _isEatInput;

    /// <summary>
    /// Per-axis distance from the press point beyond which the press is cancelled; Vector2.zero
    /// turns cancelling off.
    /// </summary>
    [SerializeField]
    Vector2 _cancelReleaseAfterDragDistance;

    /// <summary>
    /// Index of the tracked input, or -1 while idle; only a Down can leave the idle state.
    /// </summary>
    int _currentInput = -1;
    Vector2 _startPosition;
    Vector2 _previousPosition;

    public Action<InputButtonTest, InputEvent, Vector2> OnPress;
    public Action<InputButtonTest, InputEvent, Vector2> OnHold;
    public Action<InputButtonTest, InputEvent, Vector2, Vector2> OnDrag;
    public Action<InputButtonTest, InputEvent, Vector2, Vector2> OnDragCanceled;
    public Action<InputButtonTest, InputEvent, Vector2> OnRelease;

    protected void OnEnable()
    {
        InputController.Instance.Register(OnInput, this);
    }
    
    bool OnInput(InputEventData inputEvent)
    {
        // While idle, only a Down inside the shape starts a press; any other event from any input
        // is passed on.
        if (_currentInput < 0) {
            if (inputEvent.type == InputEvent.Down && IsScreenPositionInside(inputEvent.pos))
                return Press(inputEvent.type, inputEvent.pos);
        } 
        else if (_currentInput == InputController.Instance.currentEvent.index) {
            if (inputEvent.type == InputEvent.Up)
                return Release(inputEvent.type, inputEvent.pos);
            // Any non-Up event for the tracked index, including Hover, is treated as a hold.
            return Hold(inputEvent.type, inputEvent.pos);
        }
        return false;
    }
    
    public bool IsScreenPositionInside(Vector2 position)
    {
        switch (_shape)
        {
            case InputButton.ButtonShape.Square:
                return transform.IsScreenPointInsideSquare(_size, _offset, position);
            case InputButton.ButtonShape.Circle:
                return transform.IsScreenPointInsideCircle(_size, _offset, position);
        }
        return false;
    }

    bool Press(InputEvent inputEvent, Vector2 position)
    {
        _currentInput = InputController.Instance.currentEvent.index;
        _startPosition = position;
        _previousPosition = position;
        Debug.Log("press");
        if (OnPress != null)
            OnPress(this, inputEvent, position);
        // Returning true stops the controller from offering this event to handlers later in depth
        // order.
        return _isEatInput;
    }

    bool Hold(InputEvent inputEvent, Vector2 position)
    {
        // _delta is movement since the last drag step; deltaPosition is the offset from the press
        // point and decides cancelling. Example: threshold (50,30), start (100,100), now (120,140)
        // gives deltaPosition (-20,-40); 40 > 30, so the press is cancelled.
        var _delta = position - _previousPosition;
        var deltaPosition = _startPosition - position;
        if (IsDragCanceled(deltaPosition))
        {
            Debug.Log("drag cancel because " + deltaPosition.DebugLog() + " > " + _cancelReleaseAfterDragDistance.DebugLog());
            return CancelDrag(inputEvent, position, _delta);
        }
        // Any nonzero movement counts as a drag; there is no dead zone.
        if (IsDrag(_delta))
        {
            Debug.Log("dragging " + _delta.DebugLog());
            return Drag(inputEvent, position, _delta);
        }
        Debug.Log("holding " + position.DebugLog());
        if (OnHold != null)
            OnHold(this, inputEvent, position);
        return _isEatInput;
    }

    bool Drag(InputEvent inputEvent, Vector2 position, Vector2 _delta)
    {
        if (OnDrag != null)
            OnDrag(this, inputEvent, position, _delta);
        // _previousPosition only moves forward on a drag, so a hold keeps measuring from the last
        // drag point.
        _previousPosition = position;
        return _isEatInput;
    }

    static bool IsDrag(Vector2 _delta)
    {
        return Mathf.Abs(_delta.x) > 0f || Mathf.Abs(_delta.y) > 0f;
    }

    bool IsDragCanceled(Vector2 deltaPosition)
    {
        Debug.Log("delta: " + deltaPosition.DebugLog() + " local: " + transform.ScreenToLocalPoint(deltaPosition).DebugLog());
        // A threshold with one zero axis still cancels on any movement along that axis, e.g.
        // (50,0) cancels on the first vertical pixel.
        return  _cancelReleaseAfterDragDistance != Vector2.zero && 
                (Mathf.Abs(deltaPosition.x) > _cancelReleaseAfterDragDistance.x || 
                 Mathf.Abs(deltaPosition.y) > _cancelReleaseAfterDragDistance.y);
    }

    bool CancelDrag(InputEvent inputEvent, Vector2 position, Vector2 delta)
    {
        if (OnDragCanceled != null)
            OnDragCanceled(this, inputEvent, position, delta);
        Finish();
        // Cancel and release return false even when _isEatInput is set, so the ending event still
        // reaches the remaining handlers.
        return false;
    }

    bool Release(InputEvent inputEvent, Vector2 position)
    {
        if (OnRelease != null)
            OnRelease(this, inputEvent, position);
        Finish();
        return false;
    }

    void Finish()
    {
        // Back to -1 so the next Down inside the shape can start a new press.
        _currentInput = -1;
        _startPosition = Vector2.zero;
        _previousPosition = Vector2.zero;
    }

    float _cachedDepth;
	public void CacheDepth()
	{
		// The controller sorts handlers by this value in ascending order, so a smaller depth is
		// asked first; _offset.z shifts the button along that order.
		_cachedDepth = SpriteCamera.WorldToLocalPosition(transform.position).z + _offset.z;
	}
    public float depth { get { return _cachedDepth; } }

    protected void OnDisable()
    {
        InputController.Instance.Deregister(OnInput);
    }

    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        switch (_shape)
        {
            case InputButton.ButtonShape.Square:
                transform.DrawSquare(_size, _offset);
                Gizmos.color = Color.red;
                if (_cancelReleaseAfterDragDistance != Vector2.zero)
                {
                    transform.DrawCenteredSquare(_cancelReleaseAfterDragDistance);
                }
                break;
            case InputButton.ButtonShape.Circle:
                transform.DrawCircle(_size, _offset);
                Gizmos.color = Color.red;
                if (_cancelReleaseAfterDragDistance != Vector2.zero)
                {
                    // The cancel threshold is halved here, unlike the square, which takes it as
                    // given.
                    transform.DrawCenteredCircle(_cancelReleaseAfterDragDistance / 2f);
                }
                break;
        }
    }
}
