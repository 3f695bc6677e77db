/*
 * Exposes a serialized DistanceGizmo as a scene component by forwarding every IGizmo member to
 * that one instance, so the gizmo's settings are edited in the inspector and its state lives in
 * the wrapped object. Open and Close pass through unchanged the MonoBehaviour that hosts the
 * animation coroutines and the handler that is notified when they finish.
 */
using UnityEngine;
using ValneZo;

public class DistanceGizmoComponent : MonoBehaviour, IGizmo
{
    /// <summary>
    /// Holds all of the state: every property and method below reads or writes this object, and the
    /// component keeps no data of its own.
    /// </summary>
    [SerializeField]
    protected DistanceGizmo _gizmo;

    #region IGizmo
    public GameObject gizmo
    {
        get { return _gizmo.gizmo; }
        set { _gizmo.gizmo = value; }
    }

    public int id
    {
        get { return _gizmo.id; }
        set { _gizmo.id = value; }
    }

    public bool isSnapPosition
    {
        get { return _gizmo.isSnapPosition; }
        set { _gizmo.isSnapPosition = value; }
    }

    public float depth
    {
        get { return _gizmo.depth; }
        set { _gizmo.depth = value; }
    }

    public bool isOpening
    {
        get { return _gizmo.isOpening; }
        set { _gizmo.isOpening = value; }
    }
    public bool isClosing
    {
        get { return _gizmo.isClosing; }
        set { _gizmo.isClosing = value; }
    }

    public float totalOpenTime
    {
        // Read-only because the wrapped gizmo derives it as open delay plus open time; change
        // those parts to change it.
        get { return _gizmo.totalOpenTime; }
    }
    public float totalCloseTime
    {
        get { return _gizmo.totalCloseTime; }
    }

    public bool isOpen
    {
        get { return _gizmo.isOpen; }
        set { _gizmo.isOpen = value; }
    }
    public bool isClosed
    {
        get { return _gizmo.isClosed; }
        set { _gizmo.isClosed = value; }
    }

    public Vector3 MinimumScale() { return _gizmo.MinimumScale(); }
    public Vector3 MaximumScale() { return _gizmo.MaximumScale(); }

    public Vector3 MinimumRotation() { return _gizmo.MinimumRotation(); }
    public Vector3 MaximumRotation() { return _gizmo.MaximumRotation(); }

    public bool MoveDelta(Vector3 delta)
    {
        return _gizmo.MoveDelta(delta);
    }

    public void Open(
        MonoBehaviour behaviour,
        IGizmoHandler gizmoHandler
        )
    {
        _gizmo.Open(behaviour, gizmoHandler);
    }

    public void Close(
        MonoBehaviour behaviour,
        IGizmoHandler gizmoHandler
        )
    {
        _gizmo.Close(behaviour, gizmoHandler);
    }

    public void Copy(IGizmo gizmo)
    {
        _gizmo.Copy(gizmo);
    }

    public IGizmo CreateCopy(GameObject gameObject)
    {
        // Returns a new gizmo object bound to gameObject, not a component, so the clone is not
        // reached through this wrapper.
        return _gizmo.CreateCopy(gameObject);
    }

    public void UpdatePosition()
    {
        _gizmo.UpdatePosition();
    }

    public void UpdateRotation()
    {
        _gizmo.UpdateRotation();
    }

    public Vector3 MinimumPosition()
    {
        return _gizmo.MinimumPosition();
    }

    public Vector3 MaximumPosition()
    {
        return _gizmo.MaximumPosition();
    }

    public void OnDrawGizmos()
    {
        // Draws relative to this component's own transform, so in the scene view the distance line
        // follows wherever the component sits.
        DrawGizmos(transform);
    }

    public void DrawGizmos(Transform gizmoTransform)
    {
        _gizmo.DrawGizmos(gizmoTransform);
    }
    #endregion
}
