/*
 * A MonoBehaviour that holds a serialized StretchableComponent and passes its sizing, transform,
 * alignment and stretch properties through to that component. Awake gives the component this
 * object's transform and applies the stretch once. A game view preset change or a preset callback
 * runs Stretch again. Stretch copies size and offset out, lets the StretchComponent adjust them
 * for the current alignments, and writes both back. OnDrawGizmos outlines the resulting area in
 * yellow.
 */
using UnityEngine;
using ValneZo;

public class StretchableBehaviour : DebugMonoBehaviour, IGameViewChanged, IStretchable
{
	[SerializeField]
	StretchableComponent	_stretchable = new StretchableComponent();
	public StretchableComponent stretchable{ get { return _stretchable; } set { _stretchable = value; } }

	public StretchComponent stretch{ get { return _stretchable.stretch; } set { _stretchable.stretch = value; } }

	public Vector2 size{ get { return _stretchable.size; } set { _stretchable.size = value; } }

	public Vector3 actualSize{ get { return _stretchable.actualSize; } }

	public Vector3 offset{ get { return _stretchable.offset; } set { _stretchable.offset = value; } }

	public Vector3 actualOffset{ get { return _stretchable.actualOffset; } }
	
	public Vector3 localPosition
	{
		get{ return _stretchable.localPosition; }
		set{ _stretchable.localPosition = value; }
	}

	public Vector3 localEulerAngles
	{
		get{ return _stretchable.localEulerAngles; }
		set{ _stretchable.localEulerAngles = value; }
	}

	public Quaternion localRotation
	{
		get{ return _stretchable.localRotation; }
		set{ _stretchable.localRotation = value; }
	}

	public Vector3 localScale
	{
		get{ return _stretchable.localScale; }
		set{ _stretchable.localScale = value; }
	}
	
	public HorizontalAlignment horizontalAlignment
	{
		get{ return _stretchable.horizontalAlignment; }
		set{ _stretchable.horizontalAlignment = value; }
	}
	public VerticalAlignment verticalAlignment
	{
		get{ return _stretchable.verticalAlignment; }
		set{ _stretchable.verticalAlignment = value; }
	}

	/// <summary>
	/// Reads false when no StretchComponent is set, and writes are then ignored.
	/// </summary>
	public bool isStretchEnabled
	{
		get{ return (stretch != null) ? (stretch.isEnabled) : (false); }
		set{ if(stretch != null)stretch.isEnabled = value; }
	}

    
    /// <summary>
    /// Gives the component this object's transform before the first Stretch. This call expects a
    /// StretchComponent to be set already.
    /// </summary>
    public virtual void Awake()
    {
        stretchable.transform = transform;
        Stretch();
    }

	/// <summary>
	/// Properties can't be passed by ref, so size and offset go through locals that the
	/// StretchComponent may change. They are then written back, offset first.
	/// </summary>
	public void Stretch()
	{
		Vector2 s = size;
		Vector3 o = offset;
		stretch.Stretch(transform, horizontalAlignment, verticalAlignment, ref s, ref o);
		offset = o;
		size = s;
	}
    
    public void ClearStretch()
    {
        stretch.Clear();
    }
	
	/// <summary>
	/// Stretch runs with hideFlags set to HideAndDontSave, and the flags are then set to None. The
	/// component therefore ends with no hide flags, whatever it had before.
	/// </summary>
	public virtual void OnGameViewPresetCallbackComplete ()
	{
		hideFlags = HideFlags.HideAndDontSave;
		Stretch();
		hideFlags = HideFlags.None;
	}

	/// <summary>
	/// Assigns the transform again so the outline uses this object even if Awake has not run.
	/// </summary>
	protected virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
        stretchable.transform = transform;
		ValneZo.GizmoUtility.DrawSquare(transform, size, actualOffset);
	}

	public virtual void OnGameViewPresetChanged(Vector2 screenSize)
	{
		hideFlags = HideFlags.HideAndDontSave;
		Stretch();
		hideFlags = HideFlags.None;
	}
}
