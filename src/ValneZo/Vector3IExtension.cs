/*
 * Integer-vector counterparts of the Vector3 helpers for Vector3I: rotation, per-axis clamping and
 * 0–360 wrapping, degree increments, a range test and conversion to Vector3. Clamping, wrapping
 * and increments delegate per component to the scalar extensions, and RotateAroundAxis relies on
 * the Vector3 conversion at the end.
 */
using UnityEngine;



namespace ValneZo

{



	public static class Vector3IExtension

	{

		const string DebugText = "V3({0}. {1}. {2}. m: {3})";



		public static string DebugLog( this Vector3I vector )

		{
	       	return string.Format( DebugText, vector.x.DebugLog(), vector.y.DebugLog(), vector.z.DebugLog(), vector.magnitude.DebugLog() );

		}



		public static Vector3I RotateAroundPoint( this Vector3I value, Vector3I pivot, Quaternion angle  )

		{

			// Translate to pivot-relative space, rotate with the quaternion, then translate back.
			// The operators used here belong to Vector3I.
			var result = value - pivot;

			result = angle * result;

			result += pivot;

			return result;

		}

				

		public static Vector3I RotateAroundAxis( this Vector3I value, Vector3I axis, int angle )

		{

			// AngleAxis needs a Vector3 axis, hence the conversion. The int angle is widened to
			// float, and the axis also acts as the pivot.
			return value.RotateAroundPoint( axis, Quaternion.AngleAxis( angle, axis.Vector3() ) );	

		}



		public static bool IsNaN( this Vector3I value )

		{

			return float.IsNaN( value.x ) || float.IsNaN( value.y ) || float.IsNaN( value.z );

		}

		

		/// <summary>
		/// The defaults span the whole int range, so each omitted bound leaves that side open.
		/// ClampY and ClampZ follow the same pattern.
		/// </summary>
		public static Vector3I ClampX( this Vector3I value, int minimum = int.MinValue, int maximum = int.MaxValue )

		{

			value.x = value.x.Clamp( minimum, maximum );

			return value;

		}

				

		public static Vector3I ClampY( this Vector3I value, int minimum = int.MinValue, int maximum = int.MaxValue )

		{

			value.y = value.y.Clamp( minimum, maximum );

			return value;

		}

		

		public static Vector3I ClampZ( this Vector3I value, int minimum = int.MinValue, int maximum = int.MaxValue )

		{

			value.z = value.z.Clamp( minimum, maximum );

			return value;

		}



		public static Vector3I ClampBetween0And360( this Vector3I value )

		{

			value.x = value.x.ClampBetween0And360WithWrap();

			value.y = value.y.ClampBetween0And360WithWrap();

			value.z = value.z.ClampBetween0And360WithWrap();

						

			return value;

		}

				

		public static Vector3I ClampXBetween0And360( this Vector3I value )

		{

			value.x = value.x.ClampBetween0And360WithWrap();

						

			return value;

		}

				

		public static Vector3I ClampYBetween0And360( this Vector3I value )

		{

			value.y = value.y.ClampBetween0And360WithWrap();

						

			return value;

		}

				

		public static Vector3I ClampZBetween0And360( this Vector3I value )

		{

			value.z = value.z.ClampBetween0And360WithWrap();

						

			return value;

		}



		/// <summary>
		/// Each component gets its own increment through the scalar IncrementDegrees. The int
		/// overload below applies one increment to all three components.
		/// </summary>
		public static Vector3I IncrementDegrees( this Vector3I value, Vector3I increment )

		{

			value.x = value.x.IncrementDegrees( increment.x );

			value.y = value.y.IncrementDegrees( increment.y );

			value.z = value.z.IncrementDegrees( increment.z );

						

			return value;

		}

		

		public static Vector3I IncrementDegrees( this Vector3I value, int increment )

		{

			value.x = value.x.IncrementDegrees( increment );

			value.y = value.y.IncrementDegrees( increment );

			value.z = value.z.IncrementDegrees( increment );

						

			return value;

		}



		public static bool IsBetween( this Vector3I value, Vector3I minimum, Vector3I maximum )

		{

			return ( value.x.IsBetween( minimum.x, maximum.x ) 

				&& value.y.IsBetween( minimum.y, maximum.y )

			    && value.z.IsBetween( minimum.z, maximum.z ) );

		}



		/// <summary>
		/// This is a component copy into a float vector. RotateAroundAxis uses it to build the
		/// quaternion axis.
		/// </summary>
		public static Vector3 Vector3( this Vector3I value )

		{

			return new Vector3( value.x, value.y, value.z );

		}

	}

}
