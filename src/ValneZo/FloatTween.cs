/*
 * Serializable tween settings: a float range defaulting to 0..1 with one tween type and a time,
 * and a range with separate start and end tween types, defaulting to EaseStart and EaseEnd.
 */
using UnityEngine;

namespace ValneZo
{
	[System.Serializable]
	public class FloatTimeTween
	{
		public float min;
		public float max = 1;
		public TweenType tween;
		
		public float time = 1.0f;
		public bool isTweening { get; set; }
	}
	
	[System.Serializable]
	public class FloatTween
	{
		public float min;
		public float max = 1;
		public TweenType fromTween;
		public TweenType toTween;
		
		public FloatTween( float min, float max, TweenType fromTween = TweenType.EaseStart, TweenType toTween = TweenType.EaseEnd )
		{
			this.min = min;
			this.max = max;
			this.fromTween = fromTween;
			this.toTween = toTween;
		}
	}
}
