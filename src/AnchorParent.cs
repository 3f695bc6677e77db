using UnityEngine;

/// <summary>
/// Marks a parent whose content is laid out for the base resolution; upscaleFactor is the
/// SpriteCamera's factor for the current screen (1 on the base screen, 2 on a 2048x1536 tablet).
/// </summary>
public class AnchorParent : MonoBehaviour
{
	public float upscaleFactor
	{
		get
		{
			return SpriteCamera.Instance.upscaleFactor;
		}
	}
}
