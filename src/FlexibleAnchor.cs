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

	/// <summary>
	/// x and y take the target's world position plus offset; z is kept.
	/// </summary>
	public void UpdatePosition()
	{
		Vector3 position = transform.position;
		Vector3 targetPosition = target.position + offset;
		position.x = targetPosition.x;
		position.y = targetPosition.y;
		transform.position = position;
	}
}
