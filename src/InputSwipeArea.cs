using UnityEngine;
using ValneZo;

/// <summary>
/// One finger at a time, and each touch can fire at most one swipe.
/// </summary>
[ExcludeFromHandlerList]

// a swipe is a single stroke movement in one direction that begins on a touch down inside the input area
// once the stroke passes the pixel threshold, "up", "down", "left" or "right" is sent to the event handler

public class InputSwipeArea : MonoBehaviour, IInputDepth
{
    // this is the assigned script to check gestures on
    public string eventHandler = string.Empty;

    public Vector2 _size = new Vector2(100, 40); // Size of the collider
    public Vector3 _offset = Vector2.zero; // Offset of the collider
    public bool eatInput = true;
    public float verticalSwipePixels = 150;
    public float horizontalSwipePixels = 150;
    
    private Camera __cam;
    private int _inputIndex = -1;	// index of currently matched input

    private int _boundsFrame;
    private Rect _screenBounds; // a calculated bounds for this frame

    private Vector2 _dragStart;

    private float _cachedDepth;

    protected void OnEnable()
    {
        SpriteCamera c = SpriteCamera.Instance;
        if (c != null)
            __cam = c.camera;
        else
            __cam = Camera.main;

        if (__cam == null)
            Debug.LogWarning("No camera to calculate screenrect: " + this.gameObject.name);

        InputController.Instance.Register(HandleInput, this);
        _inputIndex = -1;
    }

    protected void OnDisable()
    {
        InputController.Instance.Deregister(HandleInput);
    }

    protected void Start ()
    {
    }

    private bool HandleInput(InputEventData data)
    {
        InputEvent e = data.type;
        Vector2 pos = data.pos;
        int index = data.index;

        if (_inputIndex < 0)
        {
            // Only a Down inside starts tracking; a finger sliding in while held is ignored.
            if (e == InputEvent.Down && IsInsideButton(pos))
            {
                _dragStart = pos;
                _inputIndex = index;
                // With eatInput off, the Down passes on to lower handlers while this area still
                // tracks the finger.
                return eatInput;
            }
            return false;
        }
        else
        {
            if (_inputIndex != index)
                return false;

            if (e == InputEvent.Hold)
            {
                // Measured from the Down point, not the last Hold, so slow strokes still add up:
                // start (100, 100), hold at (260, 150) gives dx 160 > dy 50 and 160 > 150, sending
                // "right".
                Vector2 subPos = pos - _dragStart;

                float absXPos = Mathf.Abs(subPos.x);
                float absYPos = Mathf.Abs(subPos.y);
                
                // Only the dominant axis is tested; equal offsets count as vertical.
                if (absXPos > absYPos)
                {
                    if (absXPos > horizontalSwipePixels)
                    {
                        EventDispatcher.SendEvent(eventHandler, subPos.x > 0 ? "right" : "left");
                        // Releasing the index after firing means the rest of this stroke is
                        // ignored until a new Down.
                        _inputIndex = -1;
                        return eatInput;
                    }
                }
                else
                {
                    if (absYPos > verticalSwipePixels)
                    {
                        EventDispatcher.SendEvent(eventHandler, subPos.y > 0 ? "up" : "down");
                        _inputIndex = -1;
                        return eatInput;
                    }
                }
                // Below the threshold the Hold is still consumed when eatInput is set.
                return eatInput;
            }
            else if (e == InputEvent.Up)
            {
                _inputIndex = -1;
                // Up never fires a gesture and is never consumed.
                return false;
            }
            return false;
        }
    }

    public void LaunchHandler()
    {
        // Sends this component as the payload, and nothing when no handler is named.
        if (!string.IsNullOrEmpty(eventHandler))
            EventDispatcher.SendEvent(eventHandler, this);
    }

    // used to test. Utilizes the world size relative to its parent. Put this on top of a sprite
    private bool IsInsideButton(Vector2 __coord)
    {
        if (_boundsFrame != InputController.Instance.frame)
        {
            Vector3 bl = transform.BottomLeftPosition(_offset);
            Vector3 br = transform.BottomRightPosition(_size, _offset);
            Vector3 tl = transform.TopLeftPosition(_size, _offset);
            Vector3 tr = transform.TopRightPosition(_size, _offset);

            // Since Screen-coordinates' Z is -1, worldToScreenPoint() has Z=-1
            bl = __cam.WorldToScreenPoint(bl);
            br = __cam.WorldToScreenPoint(br);
            tl = __cam.WorldToScreenPoint(tl);
            tr = __cam.WorldToScreenPoint(tr);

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


    /// <summary>
    /// Must be called after a spriteparallax layer changes value
    /// </summary>
    public void CacheDepth()
    {
        _cachedDepth = SpriteCamera.WorldToLocalPosition(transform.position).z + _offset.z;
    }

    /// <summary>
    /// cached depth determins which input item first catches
    /// </summary>
    public float depth { get { return _cachedDepth; } }
}
