/*
 * Component-wise helpers for Vector2: equality, NaN test, flooring, clamping, uniform scaling to
 * fit or fill a size, angle wrapping and placing the two components into chosen Vector3 axes.
 * Clamp, DebugLog, ClampBetween0And360WithWrap and IsZero delegate per component to float
 * extensions.
 */
using UnityEngine;



namespace ValneZo

{
	public static class Vector2Extension

	{

		const string debugText = "V2({0}. {1}. m: {2})";



		public static bool EqualsVector( this Vector2 vector, Vector2 other )

		{

			// No nonzero difference between two finite floats is smaller than float.Epsilon, so
			// this test passes only when both components are equal.
			if ( Mathf.Abs( vector.x - other.x ) < float.Epsilon && Mathf.Abs( vector.y - other.y ) < float.Epsilon )

			{

				return true;

			}

			return false;

		}



		public static string DebugLog( this Vector2 vector )

		{

			return string.Format( debugText, vector.x.DebugLog(), vector.y.DebugLog(), vector.magnitude.DebugLog() );

		}



		public static bool IsNaN( this Vector2 value )

		{

			return float.IsNaN( value.x ) || float.IsNaN( value.y );

		}



		public static Vector2 ToInt( this Vector2 value )

		{

			// Flooring rounds toward negative infinity, so (-1.5, 2.7) becomes (-2, 2). The result
			// is still stored as floats.
			return new Vector2( Mathf.FloorToInt( value.x ), Mathf.FloorToInt( value.y ) );

		}



		public static Vector2 Clamp( this Vector2 value, float minimum = float.MinValue, float maximum = float.MaxValue )

		{

			value.x = value.x.Clamp( minimum, maximum );

			value.y = value.y.Clamp( minimum, maximum );

				

			return value;

		}



		public static Vector2 GetSizeDifferenceAsPercentage( this Vector2 value, Vector2 maximum )

		{

			var result = Vector2.one;

			// The result starts at (1,1), and each axis divides only when maximum's component
			// differs from 1. For example, value (50,30) with maximum (100,60) gives (0.5,0.5). A
			// maximum component of exactly 1 leaves that axis at 1.
			if ( Mathf.Abs( result.x - maximum.x ) > float.Epsilon )

			{ 

				result.x = value.x / maximum.x;

			}

			if ( Mathf.Abs( result.y - maximum.y ) > float.Epsilon )

			{ 

				result.y = value.y / maximum.y;

			}

			return result;

		}

	

		public static Vector2 ClampScaled( this Vector2 value, Vector2 clampValue )

		{

			// The value comes back unchanged only when both axes are strictly below the limits.
			if ( value.x < clampValue.x && value.y < clampValue.y )

			{

				return value;	

			}

			// The ratio is clampValue divided by value on each axis. The smaller factor scales
			// both axes, so the result fits: value (200,100) against clamp (100,100) gives ratio
			// (0.5,1) and then (100,50).
			var ratio = GetSizeDifferenceAsPercentage( 

				clampValue,

				value

			);

			if ( ratio.x < ratio.y )

			{

				return value * ratio.x;

			}

			return value * ratio.y;

		}

	

		public static Vector2 ScaleUniformlyToFit( this Vector2 value, Vector2 size )

		{

			// This only shrinks. The y check runs on the already-scaled value: (400,300) fitted
			// into (200,100) first becomes (200,150), then (133.3,100).
			if ( value.x > size.x )

			{	

				var ratio = ( size.x ) / ( value.x );

				value *= ratio;

			}

			if ( value.y > size.y ) {	

					

				var ratio = ( size.y ) / ( value.y );

				value *= ratio;

			}

			return value;

		}

			

		public static Vector2 ScaleUniformlyToFill( this Vector2 value, Vector2 size )

		{

			// X is first matched exactly, then the whole vector grows further if y falls short.
			// For example, (200,100) filling (100,100) becomes (100,50), then (200,100). A zero x
			// gives an infinite ratio.
			var ratio = size.x / value.x;

			value *= ratio;

			if ( value.y < size.y )

			{

				ratio = size.y / value.y;

				value *= ratio;

			}

			return value;

		}



		public static Vector2 ClampVector2Between0And360( this Vector2 value )

		{

			value.x = value.x.ClampBetween0And360WithWrap();

			value.y = value.y.ClampBetween0And360WithWrap();

				

			return value;

		}



		public static Vector3 Vector3XY( this Vector2 value, float zValue = 0 )

		{

			return new Vector3( value.x, value.y, zValue );

		}

		

		/// <summary>
		/// The second component moves to Z, and the supplied height fills Y.
		/// </summary>
		public static Vector3 Vector3XZ( this Vector2 value, float yValue = 0 )

		{

			return new Vector3( value.x, yValue, value.y );

		}

		

		public static Vector3 Vector3YZ( this Vector2 value, float xValue = 0 )

		{

			return new Vector3( xValue, value.x, value.y );

		}

		

		public static Vector2 Multiply( this Vector2 value, Vector2 scale )

		{

			return new Vector2( value.x * scale.x, value.y * scale.y );

		}

	

		public static bool IsZero( this Vector2 value )

		{

			return value.x.IsZero() && value.y.IsZero();

		}

	}

}
