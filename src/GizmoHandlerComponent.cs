/*
 * Stands between spawned gizmos and a world object. It adopts that object's transform, alignment
 * and size, forwards gizmo lifecycle callbacks when the object also handles gizmos, and in each
 * LateUpdate moves itself to the tracker's reported gizmo position. SetWorldObject or
 * SetWorldStretchable binds the world object. mainObject must be assigned before the first
 * LateUpdate, as GizmoManager.CreateGizmoHandler does.
 */
using UnityEngine;
using ValneZo;

public class GizmoHandlerComponent : StretchableBehaviour, IGizmoHandler, ISizable
{
    private IGizmoHandler _gizmoHandler;
    private ISizable _sizableHandler;
    private IStretchable _stretchableHandler;
    private Transform _componentTransform;

    #region IGizmoHandler
    public IGizmoTracker mainObject { get; set; }

    public Transform gizmoTransform { get { return transform; } }
    /// <summary>
    /// Falls back to this component's own transform until a world object is bound, so scale reads
    /// and writes still work while unbound.
    /// </summary>
    public Transform actualTransform { get { return _componentTransform ?? transform; } }

    public Vector3 localScale
    {
        get { return actualTransform.localScale; }
        set { actualTransform.localScale = value; }
    }

    public Vector3 localEulerAngles
    {
        get
        {
            // Reading has a side effect: when a sizable is bound, its angles are first written
            // onto this transform's world euler angles, so the returned value mirrors the sizable.
            if (_sizableHandler != null)
            {
                transform.eulerAngles = _sizableHandler.localEulerAngles;
            }
            
            return transform.eulerAngles;
        }
        set
        {
            // Writes both the sizable and this transform, so the two stay equal.
            if (_sizableHandler != null)
            {
                _sizableHandler.localEulerAngles = value;
            }

            transform.eulerAngles = value; 
        }
    }

    public virtual void OnGizmoAdded(IGizmo gizmo)
    {
        if (_gizmoHandler != null)
        {
            _gizmoHandler.OnGizmoAdded(gizmo);
        }
    }
    public virtual void OnGizmoClose(IGizmo gizmo)
    {
        if (_gizmoHandler != null)
        {
            _gizmoHandler.OnGizmoClose(gizmo);
        }
    }
    public void OnGizmoClosed(IGizmo gizmo)
    {
        if (_gizmoHandler != null)
        {
            _gizmoHandler.OnGizmoClosed(gizmo);
        }
    }
    public virtual void OnGizmoOpen(IGizmo gizmo)
    {
        if (_gizmoHandler != null)
        {
            _gizmoHandler.OnGizmoOpen(gizmo);
        }
    }
    public void OnGizmoOpened(IGizmo gizmo)
    {
        if (_gizmoHandler != null)
        {
            _gizmoHandler.OnGizmoOpened(gizmo);
        }
    }

    public void UpdateSizable()
    {
        // Copies scale, size and offset from the bound sizable and does nothing when none is
        // bound; the scale goes to actualTransform through localScale.
        if (_sizableHandler != null)
        {
            localScale = _sizableHandler.localScale;
            size = _sizableHandler.size;
            offset = _sizableHandler.offset;
        }
    }

    public bool CanGizmoSpawn(IGizmo gizmoPrefab)
    {
        // With no forwarding handler, every spawn is allowed.
        return _gizmoHandler != null ? _gizmoHandler.CanGizmoSpawn(gizmoPrefab) : true;
    }
    #endregion

    public void SetWorldObject(Component component)
    {
        _componentTransform = component.transform;

        IStretchable stretchable = component as IStretchable;
        if (stretchable != null)
        {
            this.stretchable.horizontalAlignment = stretchable.horizontalAlignment;
            this.stretchable.verticalAlignment = stretchable.verticalAlignment;
        }

        // Always overwritten, so binding a component that is not ISizable clears any earlier
        // sizable, and UpdateSizable then does nothing.
        _sizableHandler = component as ISizable;
        UpdateSizable();

        IGizmoHandler gizmoHandler = component as IGizmoHandler;
        // Replaced only when the new component handles gizmos; otherwise callbacks keep going to
        // the handler bound earlier.
        if (gizmoHandler != null)
        {
            _gizmoHandler = gizmoHandler;
        }
    }

    public void LateUpdate()
    {
        // GizmoManager parents spawned gizmos under this transform, so they move with it; a null
        // mainObject throws here.
        transform.position = mainObject.GetGizmoPosition();
    }

    public void SetWorldStretchable(StretchableBehaviour stretchableBehaviour)
    {
        _componentTransform = stretchableBehaviour.transform;

        if (stretchableBehaviour != null)
        {
            this.stretchable.horizontalAlignment = stretchableBehaviour.horizontalAlignment;
            this.stretchable.verticalAlignment = stretchableBehaviour.verticalAlignment;
        }

        // Unlike SetWorldObject, the sizable is always the bound behaviour itself.
        _sizableHandler = stretchableBehaviour;
        UpdateSizable();

        IGizmoHandler gizmoHandler = stretchableBehaviour as IGizmoHandler;
        if (gizmoHandler != null)
        {
            _gizmoHandler = gizmoHandler;
        }
    }
}
