/*
 * Places a transform at the left, center or right and the bottom, center or top of a screen
 * rectangle that the caller passes to UpdatePosition as a size plus an offset. It then sets the
 * scale through AnchorUtility.CalculateScale. A Custom anchor leaves that axis of the local
 * position untouched, and z is never changed. In the editor a magenta cross and a yellow cube mark
 * the anchor point.
 */
using UnityEngine;

[ExcludeFromHandlerList]
public class ScreenAnchor: MonoBehaviour {

    public enum HorizontalAnchor
    {
        Left,
        Center,
        Right,

        Custom
    };

    public enum VerticalAnchor
    {
        Bottom,
        Center,
        Top,

        Custom
    };

    [System.Serializable]
    public class AnchorScreenResolutionData
    {

        public int width, height;
        public float x, y;

        public AnchorScreenResolutionData(int __w, int __h, float __x, float __y)
        {
            width = __w;
            height = __h;
            x = __x;
            y = __y;
        }
    }

    public HorizontalAnchor horizontalAnchor;
    public VerticalAnchor verticalAnchor;

    public bool neverDownScale;
    public bool neverUpScale;

    public void UpdatePosition(Vector2 screenSize, Vector3 screenOffset)
    {
        // The transform is flagged DontSaveInEditor only while it is changed below; the flags go
        // back to None at the end of the method.
        transform.hideFlags = HideFlags.DontSaveInEditor;
        Vector3 localPosition = transform.localPosition;

        switch (horizontalAnchor)
        {
            case HorizontalAnchor.Left:
                localPosition.x = screenOffset.x;
                break;
            case HorizontalAnchor.Center:
                // Floor keeps the center on a whole unit: a width of 1025 with an offset x of 0
                // gives x 512.
                localPosition.x = screenOffset.x + Mathf.Floor(screenSize.x / 2);
                break;
            case HorizontalAnchor.Right:
                localPosition.x = screenOffset.x + screenSize.x;
                break;
        }

        switch (verticalAnchor)
        {
            case VerticalAnchor.Bottom:
                localPosition.y = screenOffset.y;
                break;
            case VerticalAnchor.Center:
                localPosition.y = screenOffset.y + Mathf.Floor(screenSize.y / 2);
                break;
            case VerticalAnchor.Top:
                localPosition.y = screenOffset.y + screenSize.y;
                break;
        }

        // Scale is applied before the new position. This component and its neverDownScale and
        // neverUpScale flags are passed to CalculateScale.
        transform.localScale = AnchorUtility.CalculateScale(this, neverDownScale, neverUpScale);
        transform.localPosition = localPosition;

        transform.hideFlags = HideFlags.None;
    }


    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawLine(transform.position - Vector3.up * 10, transform.position + Vector3.up * 10);
        Gizmos.DrawLine(transform.position - Vector3.right * 10, transform.position + Vector3.right * 10);

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(transform.position, Vector3.one * 20);
    }
}
