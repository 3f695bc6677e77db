using UnityEngine;

/// <summary>
/// Scale of a ScreenAnchor: the SpriteCamera's upscale factor when it upscales anchors, else 1,
/// held at 1 where the anchor never scales up or never scales down.
/// </summary>
public static class AnchorUtility
{
	public static Vector3 CalculateScale(ScreenAnchor anchor, bool neverDownScale, bool neverUpScale)
	{
		float scale = 1.0f;
		SpriteCamera scam = SpriteCamera.Instance;
		if(scam != null && scam.upscaleAnchors)
			scale = scam.upscaleFactor;

		if(neverUpScale && scale > 1.0f)
			scale = 1.0f;
		if(neverDownScale && scale < 1.0f)
			scale = 1.0f;

		return new Vector3(scale, scale, 1.0f);
	}
}
