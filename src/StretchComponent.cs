/*
 * Holds up to four anchor transforms and, when asked, turns their positions into an offset and a
 * size for a sprite's alignment, written back through `ref` arguments. Each axis is recomputed
 * only when one of its anchors is set; otherwise that axis keeps the value passed in. Distances
 * come from each anchor's position passed through `transform.WorldToLocalPosition`, and 180°
 * rotations about x or y shift the offset by the new size.
 */
using UnityEngine;
using ValneZo;

[System.Serializable]
public class StretchComponent
{
	[SerializeField]
	private Transform _leftAnchor;
	[SerializeField]
	private Transform _rightAnchor;
	[SerializeField]
	private Transform _topAnchor;
	[SerializeField]
	private Transform _bottomAnchor;
	[SerializeField]
	private bool _isDebug;
	[SerializeField]
	private bool _isEnabled = true;
	
	/// <summary>
	/// Reads false whenever all four anchors are empty, whatever the stored flag is.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			if (_leftAnchor == null && 
				_rightAnchor == null && 
				_topAnchor == null && 
				_bottomAnchor == null) 
				return false;
			return _isEnabled;
		}
		set { _isEnabled = value; }
	}

	public bool isDebug
	{
		get { return _isDebug; }
		set { _isDebug = value; }
	}

	/// <summary>
	/// Removes all anchors, which also makes `isEnabled` read false.
	/// </summary>
	public void Clear()
	{
		_leftAnchor = null;
		_rightAnchor = null;
		_topAnchor = null;
		_bottomAnchor = null;
	}

	/// <summary>
	/// Stretch the stretchable object with the provided parameters.
	/// </summary>
	public void Stretch(Transform transform, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, ref Vector2 stretchableSize, ref Vector3 stretchableOffset)
	{
		if (!isEnabled) return;

		if (_rightAnchor == null && _leftAnchor == null &&
			_topAnchor == null && _bottomAnchor == null)
		{
			return;
		}

		Vector3 offset = stretchableOffset;
		if (_rightAnchor != null || _leftAnchor != null)
		{
			offset.x = GetHorizontalOffset(transform, horizontalAlignment);
			DebugLog("offset.x: " + offset.x);
		}

		if (_topAnchor != null || _bottomAnchor != null)
		{
			offset.y = GetVerticalOffset(transform, verticalAlignment);
		}

		// Size is computed after the offset because the one-anchor cases add the new
		// `offset.x`/`offset.y`.
		Vector2 size = stretchableSize;
		if (_rightAnchor != null || _leftAnchor != null)
		{
			size.x = GetHorizontalSize(transform, horizontalAlignment, size, offset );
			DebugLog("size.x: " + size.x);
		}

		if (_topAnchor != null || _bottomAnchor != null)
		{
			size.y = GetVerticalSize(transform, verticalAlignment, size, offset);
			DebugLog("size.y: " + size.y);
		}

		// When turned 180° about y, the offset moves by the width; a 180° turn about x does the
		// same for height.
		if (Mathf.Abs(transform.localEulerAngles.y - 180f) < 0.0001f)
		{
			offset.x += size.x;
		}

		if (Mathf.Abs(transform.localEulerAngles.x - 180f) < 0.0001f)
		{
			offset.y += size.y;
		}

		// Depth is never taken from anchors; the caller's z is kept.
		offset.z = stretchableOffset.z;
		stretchableOffset = offset;
		stretchableSize = size;
	}

	private void DebugLog(string debug)
	{
		if (_isDebug)
			Debug.Log(debug);
	}

	/// <summary>
	/// With a left anchor at local x -100 and a right one at 200: Left gives -100, Right 200,
	/// Center -50 + 100 = 50.
	/// </summary>
	private float GetHorizontalOffset(Transform transform, HorizontalAlignment horizontalAlignment)
	{
		switch (horizontalAlignment)
		{
			case HorizontalAlignment.Left:
				return GetDistanceToLeft(transform);
			case HorizontalAlignment.Center:
				return (_leftAnchor != null ? GetDistanceToLeft(transform) /2f : 0f) + (_rightAnchor != null ? GetDistanceToRight(transform) / 2f : 0f);
			case HorizontalAlignment.Right:
				return GetDistanceToRight(transform);
		}
		return 0f;
	}

	private float GetVerticalOffset(Transform transform, VerticalAlignment verticalAlignment)
	{
		switch (verticalAlignment)
		{
			case VerticalAlignment.Bottom:
				return GetDistanceToBottom(transform);
			case VerticalAlignment.Center:
				return (_bottomAnchor != null ? GetDistanceToBottom(transform) / 2f : 0f) + (_topAnchor != null ? GetDistanceToTop(transform)/ 2f : 0f);
			case VerticalAlignment.Top:
				return GetDistanceToTop(transform);
		}
		return 0f;
	}

	/// <summary>
	/// With both anchors set, Left and Right give right minus left, 200 - (-100) = 300; Center
	/// gives 100 + 200 = 300. With one anchor the size is that distance extended by the absolute
	/// offset.
	/// </summary>
	private float GetHorizontalSize(Transform transform, HorizontalAlignment horizontalAlignment, Vector2 size, Vector3 offset)
	{
		switch (horizontalAlignment)
		{
			case HorizontalAlignment.Left:
				if (_leftAnchor != null && _rightAnchor != null)
					return GetDistanceToRight(transform) - GetDistanceToLeft(transform);
				return GetDistanceToRight(transform) + Mathf.Abs(offset.x);
			case HorizontalAlignment.Center:
				return -(_leftAnchor != null ? GetDistanceToLeft(transform) : 0f) + (_rightAnchor != null ? GetDistanceToRight(transform) : 0f);
			case HorizontalAlignment.Right:
				if (_leftAnchor != null && _rightAnchor != null)
					return GetDistanceToRight(transform) - GetDistanceToLeft(transform);
				return -(GetDistanceToLeft(transform) + Mathf.Abs(offset.x));
		}
		return size.y;
	}

	/// <summary>
	/// Same rules as the horizontal size, using bottom and top anchors and `offset.y`.
	/// </summary>
	private float GetVerticalSize(Transform transform, VerticalAlignment verticalAlignment, Vector2 size, Vector3 offset)
	{
		switch (verticalAlignment)
		{
			case VerticalAlignment.Bottom:
				if (_bottomAnchor != null && _topAnchor != null)
					return GetDistanceToTop(transform) - GetDistanceToBottom(transform);
				return GetDistanceToTop(transform) + Mathf.Abs(offset.y);
			case VerticalAlignment.Center:
				return -(_bottomAnchor != null ? GetDistanceToBottom(transform) : 0f) + (_topAnchor != null ? GetDistanceToTop(transform) : 0f);
			case VerticalAlignment.Top:
				if (_bottomAnchor != null && _topAnchor != null)
					return GetDistanceToTop(transform) - GetDistanceToBottom(transform);
				return -(GetDistanceToBottom(transform) + Mathf.Abs(offset.y));
		}
		return size.x;
	}

	/// <summary>
	/// Each distance is the anchor's coordinate on one axis in the transform's local space, or 0
	/// when that anchor is empty.
	/// </summary>
	private float GetDistanceToRight(Transform transform)
	{
		if (_rightAnchor != null)
		{
			DebugLog("distance to right: " + transform.WorldToLocalPosition(_rightAnchor.position).x + " (" + transform.position.DebugLog() + " - " + _rightAnchor.position.DebugLog() + ")");
			return transform.WorldToLocalPosition(_rightAnchor.position).x;
		}
		return 0f;
	}

	private float GetDistanceToLeft(Transform transform)
	{
		if (_leftAnchor != null)
			return transform.WorldToLocalPosition(_leftAnchor.position).x;
		return 0f;
	}

	private float GetDistanceToTop(Transform transform)
	{
		if (_topAnchor != null)
			return transform.WorldToLocalPosition(_topAnchor.position).y;
		return 0f;
	}

	private float GetDistanceToBottom(Transform transform)
	{
		if (_bottomAnchor != null)
			return transform.WorldToLocalPosition(_bottomAnchor.position).y;
		return 0f;
	}

	/// <summary>
	/// Lines run from the transform's origin to the right and top anchors only.
	/// </summary>
	public void OnDrawGizmos(Transform transform, IStretchable stretchable)
	{
		Gizmos.matrix = transform.localToWorldMatrix;

		if (_rightAnchor != null)
		{
			Gizmos.DrawLine(Vector3.zero, transform.WorldToLocalPosition(_rightAnchor.position));
		}

		if (_topAnchor != null)
		{
			Gizmos.DrawLine(Vector3.zero, transform.WorldToLocalPosition(_topAnchor.position));
		}
	}

	/// <summary>
	/// An empty transform leaves the running value unchanged.
	/// </summary>
	private static void UpdateMinWorldX(Transform t, ref float v)
	{
		if (t == null) return;
		v = Mathf.Min(t.position.x, v);
	}

	private static void UpdateMinWorldY(Transform t, ref float v)
	{
		if (t == null) return;
		v = Mathf.Min(t.position.y, v);
	}

	private static void UpdateMaxWorldX(Transform t, ref float v)
	{
		if (t == null) return;
		v = Mathf.Max(t.position.x, v);
	}

	private static void UpdateMaxWorldY(Transform t, ref float v)
	{
		if (t == null) return;
		v = Mathf.Max(t.position.y, v);
	}

	/// <summary>
	/// Returns `float.MaxValue` when there is no left anchor; the matching max getters return
	/// `float.MinValue` when their anchor is empty.
	/// </summary>
	public float GetMinWorldX()
	{
		float minX = float.MaxValue;
		UpdateMinWorldX(_leftAnchor, ref minX);
		return minX;
	}

	public float GetMinWorldY()
	{
		float minY = float.MaxValue;
		UpdateMinWorldY(_bottomAnchor, ref minY);
		return minY;
	}

	public float GetMaxWorldX()
	{
		float maxX = float.MinValue;
		UpdateMaxWorldX(_rightAnchor, ref maxX);
		return maxX;
	}

	public float GetMaxWorldY()
	{
		float maxY = float.MinValue;
		UpdateMaxWorldY(_topAnchor, ref maxY);
		return maxY;
	}
}
