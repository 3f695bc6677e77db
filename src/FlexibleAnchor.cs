using UnityEngine;

/// <summary>
/// Places its object relative to another transform (usually a ScreenAnchor) after the SpriteCamera
/// has placed the ScreenAnchors. Anchors are updated in ascending priority, so an anchor can follow
/// another FlexibleAnchor of lower priority.
/// </summary>
public class FlexibleAnchor : MonoBehaviour
{
	public int priority;
	public Transform target;
	public Vector3 offset;
	public bool followX = true;
	public bool followY = true;

	/// <summary>
	/// The followed axes take the target's world position plus offset; the others are kept.
	/// </summary>
	public void UpdatePosition()
	{
		if(target == null)
			return;

		Vector3 position = transform.position;
		Vector3 targetPosition = target.position + offset;
		if(followX)
			position.x = targetPosition.x;
		if(followY)
			position.y = targetPosition.y;
		transform.position = position;
	}
}
