using UnityEngine;

namespace ValneZo
{
	/// <summary>
	/// Interpolation helpers. Tween maps progress t through a TweenType curve: the non-wave types
	/// clamp t to 0..1 and give start at 0 and end at 1; the wave types take t unclamped, one
	/// period per unit of t, and do not finish at end.
	/// </summary>
	public static class Math
	{
		/// <summary>
		/// Eased factor for t: Lerp linear, EaseEnd sine (fast start, slow end), EaseStart
		/// cosine (slow start), EaseStartEnd hermite, Bounce overshoots end and settles on it,
		/// SinWave sin(2 pi t) and CosWave cos(2 pi t).
		/// </summary>
		private static float Ease( float t, TweenType type )
		{
			switch( type )
			{
				case TweenType.SinWave:
					return Mathf.Sin( t * Mathf.PI * 2f );
				case TweenType.CosWave:
					return Mathf.Cos( t * Mathf.PI * 2f );
			}

			t = Mathf.Clamp01( t );

			switch( type )
			{
				case TweenType.EaseEnd:
					return Mathf.Sin( t * Mathf.PI * 0.5f );
				case TweenType.EaseStart:
					return 1f - Mathf.Cos( t * Mathf.PI * 0.5f );
				case TweenType.EaseStartEnd:
					return t * t * ( 3f - 2f * t );
				case TweenType.Bounce:
					return ( Mathf.Sin( t * Mathf.PI * ( 0.2f + 2.5f * t * t * t ) ) * Mathf.Pow( 1f - t, 2.2f ) + t ) * ( 1f + ( 1.2f * ( 1f - t ) ) );
				default:
					return t;
			}
		}

		public static float Tween( float start, float end, float t, TweenType type )
		{
			return start + ( end - start ) * Ease( t, type );
		}

		public static Color Tween( Color start, Color end, float t, TweenType type )
		{
			return start + ( end - start ) * Ease( t, type );
		}

		public static Vector2 Tween( Vector2 start, Vector2 end, float t, TweenType type )
		{
			return start + ( end - start ) * Ease( t, type );
		}

		public static Vector3 Tween( Vector3 start, Vector3 end, float t, TweenType type )
		{
			return start + ( end - start ) * Ease( t, type );
		}

		/// <summary>
		/// t is clamped to 0..1 and the curve's value is the factor, so a curve may overshoot.
		/// </summary>
		public static Vector3 Tween( Vector3 start, Vector3 end, float t, AnimationCurve curve )
		{
			return start + ( end - start ) * curve.Evaluate( Mathf.Clamp01( t ) );
		}

		/// <summary>
		/// Spherical interpolation along the shorter arc; the factor may leave 0..1 (Bounce,
		/// waves), so the slerp is written out rather than using the clamping Quaternion.Slerp.
		/// </summary>
		public static Quaternion Tween( Quaternion start, Quaternion end, float t, TweenType type )
		{
			var factor = Ease( t, type );

			var cos = start.x * end.x + start.y * end.y + start.z * end.z + start.w * end.w;
			if( cos < 0f )
			{
				end = new Quaternion( -end.x, -end.y, -end.z, -end.w );
				cos = -cos;
			}

			float weightStart;
			float weightEnd;
			if( cos > 0.9995f )
			{
				weightStart = 1f - factor;
				weightEnd = factor;
			}
			else
			{
				var angle = Mathf.Acos( cos );
				var sin = Mathf.Sin( angle );
				weightStart = Mathf.Sin( ( 1f - factor ) * angle ) / sin;
				weightEnd = Mathf.Sin( factor * angle ) / sin;
			}

			var result = new Quaternion(
				start.x * weightStart + end.x * weightEnd,
				start.y * weightStart + end.y * weightEnd,
				start.z * weightStart + end.z * weightEnd,
				start.w * weightStart + end.w * weightEnd );

			var length = Mathf.Sqrt( result.x * result.x + result.y * result.y + result.z * result.z + result.w * result.w );
			return new Quaternion( result.x / length, result.y / length, result.z / length, result.w / length );
		}

		public static Vector3 Vector3Lerp( Vector3 start, Vector3 end, float t )
		{
			return Tween( start, end, t, TweenType.Lerp );
		}

		public static Vector3 Vector3Hermite( Vector3 start, Vector3 end, float t )
		{
			return Tween( start, end, t, TweenType.EaseStartEnd );
		}

		public static Vector3 Vector3Sinerp( Vector3 start, Vector3 end, float t )
		{
			return Tween( start, end, t, TweenType.EaseEnd );
		}

		public static Vector3 Vector3Coserp( Vector3 start, Vector3 end, float t )
		{
			return Tween( start, end, t, TweenType.EaseStart );
		}

		public static Vector3 Vector3Berp( Vector3 start, Vector3 end, float t )
		{
			return Tween( start, end, t, TweenType.Bounce );
		}

		/// <summary>
		/// Per-component angle lerp in degrees that goes the short way across the 0/360 wrap,
		/// e.g. 350 to 10 passes through 0. The result is not wrapped back into 0..360.
		/// </summary>
		public static Vector3 Vector3Clerp( Vector3 start, Vector3 end, float t )
		{
			return new Vector3( Clerp( start.x, end.x, t ), Clerp( start.y, end.y, t ), Clerp( start.z, end.z, t ) );
		}

		/// <summary>
		/// Same curve as Mathf.SmoothStep: 3t^2 - 2t^3 on clamped t.
		/// </summary>
		public static Vector3 Vector3SmoothStep( Vector3 start, Vector3 end, float t )
		{
			t = Mathf.Clamp01( t );
			t = t * t * ( 3f - 2f * t );

			return start + ( end - start ) * t;
		}

		public static Color ColorLerp( Color start, Color end, float t )
		{
			return Tween( start, end, t, TweenType.Lerp );
		}

		public static float Lerp( float start, float end, float t )
		{
			return Tween( start, end, t, TweenType.Lerp );
		}

		/// <summary>
		/// Radius of the circle inscribed in the quad: half its shorter side, with the width taken
		/// along the bottom edge and the height along the left edge.
		/// </summary>
		public static float GetRadiusInCircle( Vector3 lowerLeft, Vector3 lowerRight, Vector3 upperLeft, Vector3 upperRight )
		{
			var width = Vector3.Distance( lowerLeft, lowerRight );
			var height = Vector3.Distance( lowerLeft, upperLeft );

			return Mathf.Min( width, height ) / 2f;
		}

		/// <summary>
		/// Average of the points.
		/// </summary>
		public static Vector3 CenterOfPoints( Vector3[] points )
		{
			var center = Vector3.zero;
			for( int i = 0; i < points.Length; i++ )
			{
				center += points[ i ];
			}

			return center / points.Length;
		}

		private static float Clerp( float start, float end, float t )
		{
			t = Mathf.Clamp01( t );

			const float full = 360f;
			const float half = full / 2f;

			if( ( end - start ) < -half )
			{
				return start + ( ( full - start ) + end ) * t;
			}
			if( ( end - start ) > half )
			{
				return start - ( ( full - end ) + start ) * t;
			}

			return start + ( end - start ) * t;
		}
	}
}
