/*
 * Seven tween curves, from plain Lerp through the eases and bounce to sine and cosine waves.
 */
namespace ValneZo
{
	public enum TweenType
	{
		Lerp,
		EaseEnd,
		EaseStart,
		EaseStartEnd,
		Bounce,
		SinWave,
		CosWave
	}
}
