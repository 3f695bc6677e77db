using UnityEngine;



namespace ValneZo

{
	/// <summary>
	/// Helpers for Vector3: exact equality, rotation about a pivot or an axis, per-axis clamping
	/// and angle wrapping, degree increments, proximity and range tests, and component-wise Max and
	/// Min over arrays. Most work by rewriting one component at a time on the copy passed in, then
	/// returning it.
	/// </summary>
	public static class Vector3Extension

	{	

		const string DebugText = "V3({0}. {1}. {2}. m: {3})";



		public static bool EqualsVector( this Vector3 vector, Vector3 other )

		{

			// As with Vector2, a tolerance of float.Epsilon passes only when every component is
			// equal.
			if ( Mathf.Abs( vector.x - other.x ) < float.Epsilon && Mathf.Abs( vector.y - other.y ) < float.Epsilon && Mathf.Abs( vector.z - other.z ) < float.Epsilon )

			{

				return true;

			}

			return false;

		}

		

		public static string DebugLog( this Vector3 vector )

		{

			return string.Format( DebugText, vector.x.DebugLog(), vector.y.DebugLog(), vector.z.DebugLog(), vector.magnitude.DebugLog() );

		}



		public static Vector3 TransformAngleDistance( this Vector3 vector, float angle, float distance  )

		{

			// The angle is wrapped into 0–360 before it is converted to radians.
			angle = angle.ClampBetween0And360WithWrap() * Mathf.Deg2Rad;

			// The x and y parts are rotated about Z, but distance multiplies only the y terms, and
			// z passes through unchanged. For example, (0,1,0) at 90° with distance 2 gives x = 0
			// - 1·1·2 = -2 and y = 0, so the result is (-2,0,0).
			var result = new Vector3( 

                vector.x * Mathf.Cos( angle ) - ( vector.y * Mathf.Sin( angle ) ) * distance,

                vector.x * Mathf.Sin( angle ) + ( vector.y  * Mathf.Cos( angle ) ) * distance,

                vector.z

			);

			return result;

		}

		

		public static Vector3 RotateAroundPoint( this Vector3 value, Vector3 pivot, Quaternion angle  )

		{

			// Moving to pivot-relative space, rotating, then moving back turns the point around
			// the pivot. For example, (2,0,0) about pivot (1,0,0) by 90° around Y gives offset
			// (1,0,0), which rotates to (0,0,-1), and the result is (1,0,-1).
			var result = value - pivot;

			result = angle * result;

			result += pivot;

			return result;

		}

		

		public static Vector3 RotateAroundAxis( this Vector3 value, Vector3 axis, float angle )

		{

			// The axis vector serves both as the rotation axis and as the pivot point.
			return value.RotateAroundPoint( axis, Quaternion.AngleAxis( angle, axis ) );	

		}



		public static bool IsNaN( this Vector3 value )

		{

			return float.IsNaN( value.x ) || float.IsNaN( value.y ) || float.IsNaN( value.z );

		}



		public static Vector3 Clamp( this Vector3 value, Vector3 minimum, Vector3 maximum )

		{

			value.x = value.x.Clamp( minimum.x, maximum.x );

			value.y = value.y.Clamp( minimum.y, maximum.y );

			value.z = value.z.Clamp( minimum.z, maximum.z );

			

			return value;

		}



		public static Vector3 ClampX( this Vector3 value, float minimum = float.MinValue, float maximum = float.MaxValue )

		{

			value.x = value.x.Clamp( minimum, maximum );

			return value;

		}



		public static Vector3 ClampY( this Vector3 value, float minimum = float.MinValue, float maximum = float.MaxValue )

		{

			value.y = value.y.Clamp( minimum, maximum );

			return value;

		}



		public static Vector3 ClampZ( this Vector3 value, float minimum = float.MinValue, float maximum = float.MaxValue )

		{

			value.z = value.z.Clamp( minimum, maximum );

			return value;

		}

	

		public static Vector3 ClampXBetween0And1( this Vector3 value )

		{

			value.x = value.x.ClampBetween0And1();

			return value;

		}

		

		public static Vector3 ClampYBetween0And1( this Vector3 value )

		{

			value.y = value.y.ClampBetween0And1();

			return value;

		}

		

		public static Vector3 ClampZBetween0And1( this Vector3 value )

		{

			value.z = value.z.ClampBetween0And1();

			return value;

		}

		

		public static Vector3 ClampBetween0And360( this Vector3 value )

		{

			value.x = value.x.ClampBetween0And360WithWrap();

			value.y = value.y.ClampBetween0And360WithWrap();

			value.z = value.z.ClampBetween0And360WithWrap();

			

			return value;

		}

		

		public static Vector3 ClampXBetween0And360( this Vector3 value )

		{

			value.x = value.x.ClampBetween0And360WithWrap();

			

			return value;

		}

		

		public static Vector3 ClampYBetween0And360( this Vector3 value )

		{

			value.y = value.y.ClampBetween0And360WithWrap();

			

			return value;

		}

		

		public static Vector3 ClampZBetween0And360( this Vector3 value )

		{

			value.z = value.z.ClampBetween0And360WithWrap();

			

			return value;

		}

		

		public static Vector3 IncrementDegrees( this Vector3 value, Vector3 increment )

		{

			value.x = value.x.IncrementDegrees( increment.x );

			value.y = value.y.IncrementDegrees( increment.y );

			value.z = value.z.IncrementDegrees( increment.z );

			

			return value;

		}



		public static Vector3 IncrementDegrees( this Vector3 value, float increment )

		{

			value.x = value.x.IncrementDegrees( increment );

			value.y = value.y.IncrementDegrees( increment );

			value.z = value.z.IncrementDegrees( increment );

			

			return value;

		}

		

		public static bool Approx( this Vector3 value, Vector3 about, float range )

		{

			// Comparing squared lengths avoids a square root. The test is strict, so a point
			// exactly range away is not approximate, and a negative range acts as its absolute
			// value.
			return ( ( value - about ).sqrMagnitude < ( range * range ) );

		}

		

		public static bool IsBetween( this Vector3 value, Vector3 minimum, Vector3 maximum )

		{

			// All three components must pass the scalar IsBetween. Whether the bounds are
			// inclusive depends on that scalar method.
			return ( value.x.IsBetween( minimum.x, maximum.x ) 

				&& value.y.IsBetween( minimum.y, maximum.y )

			    && value.z.IsBetween( minimum.z, maximum.z ) );

		}

	

		public static bool IsZero( this Vector3 value )

		{

			return value.x.IsZero() && value.y.IsZero() && value.z.IsZero();

		}



		/// <summary>Returns the component wise maximum of all Vector3s in the given array.</summary>

		public static Vector3 Max( this Vector3[] __values )

		{

			if ( __values == null || __values.Length == 0 ) 

			{

				// A null or empty array yields zero rather than throwing.
				return Vector3.zero;	

			}

			var result = __values[ 0 ];

			// For example, [(1,5,0),(3,2,-1)] gives (3,5,0). A single element comes back as is.
			for ( var j = 1; j < __values.Length; j++ ) 

			{

				result = Vector3.Max( result, __values[ j ] );

			}

			return result;

		}



		/// <summary>Returns the component wise minimum of all Vector3s in the given array.</summary>

		public static Vector3 Min( this Vector3[] __values )

		{

			if ( __values == null || __values.Length == 0 ) 

			{

				return Vector3.zero;	

			}

			var result = __values[ 0 ];

			for ( var j = 1; j < __values.Length; j++ ) 

			{

				result = Vector3.Min( result, __values[ j ] );

			}

			return result;

		}

	}

}
