using System;
using UnityEngine;
using ValneZo;

[Serializable]
/// <summary>
/// SizableComponent. Use this if the custom Editor script supports serializing the size and offset of it, eg only the ClipRegion. It is recommended to use the behaviour instead.
/// </summary>
public class SizableComponent : ISizable
{
	[SerializeField] private Vector2 _size;
	public Vector2 size
	{
		get { return _size; }
		set { _size = value; }
	}

	public Vector3 actualSize
	{
		// Size is returned as is, with z zero and no scaling.
		get { return size; }
	}

	[SerializeField] private Vector3 _offset;
	public Vector3 offset
	{
		get { return _offset; }
		set { _offset = value; }
	}

	public Vector3 actualOffset
	{
		get { return CalculateActualOffset(); }
	}
	
	/// <summary>
	/// Hook for subclasses that derive the drawn offset from offset.
	/// </summary>
	protected virtual Vector3 CalculateActualOffset()
	{
		return offset;
	}

	public Vector3 localPosition
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	public Vector3 localEulerAngles
	{
		get { return transform.localEulerAngles; }
		set { transform.localEulerAngles = value; }
	}

	public Quaternion localRotation
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	public Vector3 localScale
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	/// <summary>
	/// Draws the size gizmos and the pivot.
	/// </summary>
	/// <param name="transform">Transform.</param>
	public void OnDrawGizmos(Transform transform)
	{
		// Drawing gizmos also stores the transform, so accessors work after this first call.
		this.transform = transform;
		GizmoUtility.DrawSquare(transform, actualSize, actualOffset);
	}

    public Transform transform { get; set; }
}
