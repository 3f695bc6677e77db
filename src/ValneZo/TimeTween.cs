/*
 * Pairs a tween type with a time; the parameterless constructor gives Lerp with time 1.
 */
using UnityEngine;

namespace ValneZo
{
	[System.Serializable]
	public class TimeTween
	{
		public TweenType type;
		public float time;

		public TimeTween( TweenType type, float time )
		{
			this.type = type;
			this.time = time;
		}

		public TimeTween() : this( TweenType.Lerp, 1.0f ) { }
	}
}
