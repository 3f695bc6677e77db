/*
 * A serializable sizing component that adds a StretchComponent and a horizontal and vertical
 * alignment, which default to Center, on top of SizableComponent. Stretch lets the
 * StretchComponent rewrite size and offset in place for the current alignments, and actualOffset
 * is derived from size, offset and those alignments. Every stretch operation does nothing when no
 * StretchComponent is set.
 */
using System;
using UnityEngine;
using ValneZo;

[Serializable]
public class StretchableComponent : SizableComponent, IStretchable
{
	[SerializeField]
	StretchComponent _stretch = new StretchComponent();
	public StretchComponent stretch{ get { return _stretch; } set{ _stretch = value; } }
	
	[SerializeField]
	HorizontalAlignment	_horizontalAlignment = HorizontalAlignment.Center;
	public HorizontalAlignment horizontalAlignment{ get { return _horizontalAlignment; } set { _horizontalAlignment = value; } }
	
	[SerializeField]
	VerticalAlignment	_verticalAlignment = VerticalAlignment.Center;
	public VerticalAlignment verticalAlignment{ get { return _verticalAlignment; } set{ _verticalAlignment = value; } }

	public bool isStretchEnabled
	{
		get{ return (stretch != null) ? (stretch.isEnabled) : (false); }
		set{ if(stretch != null)stretch.isEnabled = value; }
	}

	
	/// <summary>
	/// Support.GetActualOffset receives the vertical alignment before the horizontal one, so keep
	/// that argument order if the call is changed.
	/// </summary>
	protected override Vector3 CalculateActualOffset ()
	{
		return Support.GetActualOffset(size, offset, verticalAlignment, horizontalAlignment);
	}
	
	/// <summary>
	/// Size and offset are copied to locals because properties can't be passed by ref, then written
	/// back with offset first.
	/// </summary>
	public void Stretch()
	{
		if(stretch != null)
		{
			Vector2 s = size;
			Vector3 o = offset;
			stretch.Stretch(transform, horizontalAlignment, verticalAlignment, ref s, ref o);
			offset = o;
			size = s;
		}
	}
	
	public void ClearStretch()
	{
		if(stretch != null)
        {
            stretch.Clear();
        }
	}
}
