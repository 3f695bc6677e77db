using UnityEngine;
using ValneZo;

/// <summary>
/// Blocks input under its area: any event inside the transform's unit square is reported as
/// handled, so lower-priority handlers never see it.
/// </summary>
[ExcludeFromHandlerList]

public class InputSink : MonoBehaviour, IInputDepth 
{
    private Camera __cam;

    private int _boundsFrame;
    private Rect _screenBounds;

    public bool eatUpEvents = true;	// can be turned off for inputs that have non-click functionality like streams or curling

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
    }

    protected void OnDisable()
    {
        InputController.Instance.Deregister(HandleInput);
    }

    public bool HandleInput(InputEventData __event)
    {
        // With eatUpEvents off, releases pass through so a handler tracking the finger still gets
        // its Up; Down and Hold inside are still swallowed.
        if (!eatUpEvents && __event.type == InputEvent.Up)
            return false;

        return IsInsideButton(__event.pos);
    }

    // used to test. Utilizes the world size relative to its parent. Put this on top of a sprite
    private bool IsInsideButton(Vector2 __coord)
    {
        if (_boundsFrame != InputController.Instance.frame)
        {
            // The area is the local square from the pivot (0,0) to (1,1), so its size comes from
            // the transform's scale.
            Vector3 bl = transform.TransformPoint(new Vector2(0, 0));
            Vector3 br = transform.TransformPoint(new Vector2(1, 0));
            Vector3 tl = transform.TransformPoint(new Vector2(0, 1));
            Vector3 tr = transform.TransformPoint(new Vector2(1, 1));

            // Since Screen-coordinates' Z is -1, worldToScreenPoint() has Z=-1
            bl = __cam.WorldToScreenPoint(bl);
            br = __cam.WorldToScreenPoint(br);
            tl = __cam.WorldToScreenPoint(tl);
            tr = __cam.WorldToScreenPoint(tr);

            // Axis-aligned box around the projected corners, cached until InputController's frame
            // changes.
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

        Vector3 bl = transform.TransformPoint(new Vector2(0, 0));
        Vector3 br = transform.TransformPoint(new Vector2(1, 0));
        Vector3 tl = transform.TransformPoint(new Vector2(0, 1));
        Vector3 tr = transform.TransformPoint(new Vector2(1, 1));

        Gizmos.DrawLine(bl, br);
        Gizmos.DrawLine(bl, tl);
        Gizmos.DrawLine(tl, tr);
        Gizmos.DrawLine(tr, br);
    }

    /// <summary>
    /// Must be called after a spriteparallax layer changes value
    /// </summary>
    public void CacheDepth()
    {
        // There is no offset here, so depth is the transform's own.
        _cachedDepth = SpriteCamera.WorldToLocalPosition(transform.position).z;
    }

    /// <summary>
    /// cached depth determins which input item first catches
    /// </summary>
    public float depth { get { return _cachedDepth; } }
}
