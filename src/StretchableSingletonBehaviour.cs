/*
 * A singleton MonoBehaviour for type T that passes sizing, transform, alignment and stretch
 * properties through to a serialized StretchableComponent. The _stretchable field has no
 * initializer, so it must come from serialization or be assigned before Awake. Awake runs the
 * singleton setup first, then gives the component this transform and stretches once. Stretch
 * copies size and offset out, lets the StretchComponent adjust them for the alignments, and writes
 * both back. A preset change or preset callback runs Stretch again with hideFlags set temporarily,
 * and OnDrawGizmos outlines the area in red.
 */
using UnityEngine;
using ValneZo;

public class StretchableSingletonBehaviour<T> : SingletonMonoBehaviour<T>, IGameViewChanged, IStretchable
	where T:Component
{
	[SerializeField]
	StretchableComponent	_stretchable;
	public StretchableComponent stretchable{ get { return _stretchable; } set { _stretchable = value; } }


	public StretchComponent stretch{ get { return _stretchable.stretch; } set { _stretchable.stretch = value; } }
	

	public Vector2 size{ get { return _stretchable.size; } set { _stretchable.size = value; } }

	public Vector3 actualSize{ get { return _stretchable.actualSize; } }


	public Vector3 offset{ get { return _stretchable.offset; } set { _stretchable.offset = value; } }
	
	public Vector3 actualOffset{ get { return _stretchable.actualOffset; } }

	
	public Vector3 localPosition{ get { return _stretchable.localPosition; } set { _stretchable.localPosition = value; } }
	
	public Vector3 localEulerAngles{ get { return _stretchable.localEulerAngles; }	set { _stretchable.localEulerAngles = value; } }
	
	public Vector3 localScale{ get { return _stretchable.localScale; } set { _stretchable.localScale = value; } }


	public HorizontalAlignment horizontalAlignment	{ get { return _stretchable.horizontalAlignment; } set { _stretchable.horizontalAlignment = value; } }
	
	public VerticalAlignment verticalAlignment	{ get { return _stretchable.verticalAlignment; } set { _stretchable.verticalAlignment = value; } }

	/// <summary>
	/// Reads false and ignores writes when no StretchComponent is set.
	/// </summary>
	public bool isStretchEnabled{ get { return (stretch != null) ? (stretch.isEnabled) : (false); } set { if(stretch != null)stretch.isEnabled = value; } }

    /// <summary>
    /// base.Awake runs first so the singleton setup is done before the stretch is applied.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        stretchable.transform = transform;
        Stretch();
    }
    
    /// <summary>
    /// Locals carry size and offset through the ref parameters. A StretchComponent must be set at
    /// this point.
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
	/// The flags end as None after Stretch, whatever they were before.
	/// </summary>
	protected virtual void OnGameViewPresetCallbackComplete ()
	{
		hideFlags = HideFlags.HideAndDontSave;
		Stretch();
		hideFlags = HideFlags.None;
	}

	public virtual void OnGameViewPresetChanged(Vector2 size)
	{
		hideFlags = HideFlags.HideAndDontSave;
		Stretch();
		hideFlags = HideFlags.None;
	}
	
	protected virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		ValneZo.GizmoUtility.DrawSquare(transform, size, actualOffset);
	}
}
