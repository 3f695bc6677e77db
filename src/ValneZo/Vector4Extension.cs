/*
 * Helpers for Vector4 that treat all four components alike. They cover debug formatting, a NaN
 * test, clamping to one shared range or to per-component bounds, wrapping into 0–360 and adding
 * degrees. Each helper edits the copy it receives one component at a time and returns it,
 * delegating to scalar extensions.
 */
using UnityEngine;



namespace ValneZo

{



	public static class Vector4Extension

	{

		const string DebugText = "V4({0}. {1}. {2}. {3}. m: {4})";

		

		public static string DebugLog( this Vector4 vector )

		{

			return string.Format( DebugText, vector.x.DebugLog(), vector.y.DebugLog(), vector.z.DebugLog(), vector.w.DebugLog(), vector.magnitude.DebugLog() );

		}



		public static bool IsNaN( this Vector4 value )

		{

			// Any single NaN component makes the whole vector count as NaN.
			return float.IsNaN( value.x ) || float.IsNaN( value.y ) || float.IsNaN( value.z ) || float.IsNaN( value.w );

		}

		

		/// <summary>
		/// One minimum and maximum apply to x, y, z and w alike.
		/// </summary>
		public static Vector4 Clamp( this Vector4 value, float minimum, float maximum )

		{

			value.x = value.x.Clamp( minimum, maximum );

			value.y = value.y.Clamp( minimum, maximum );

			value.z = value.z.Clamp( minimum, maximum );

			value.w = value.w.Clamp( minimum, maximum );

						

			return value;

		}

						

		/// <summary>
		/// Each component is clamped against the matching component of the bound vectors.
		/// </summary>
		public static Vector4 Clamp( this Vector4 value, Vector4 minimum, Vector4 maximum )

		{

			value.x = value.x.Clamp( minimum.x, maximum.x );

			value.y = value.y.Clamp( minimum.y, maximum.y );

			value.z = value.z.Clamp( minimum.z, maximum.z );

			value.w = value.w.Clamp( minimum.w, maximum.w );



			return value;

		}



		public static Vector4 ClampBetween0And360( this Vector4 value )

		{

			value.x = value.x.ClampBetween0And360WithWrap();

			value.y = value.y.ClampBetween0And360WithWrap();

			value.z = value.z.ClampBetween0And360WithWrap();

			value.w = value.w.ClampBetween0And360WithWrap();



			return value;

		}



		/// <summary>
		/// Each component advances by its own increment. The overload below adds the same amount to
		/// all four.
		/// </summary>
		public static Vector4 IncrementDegrees( this Vector4 value, Vector4 increment )

		{

			value.x = value.x.IncrementDegrees( increment.x );

			value.y = value.y.IncrementDegrees( increment.y );

			value.z = value.z.IncrementDegrees( increment.z );

			value.w = value.w.IncrementDegrees( increment.w );

			

			return value;

		}

		

		public static Vector4 IncrementDegrees( this Vector4 value, float increment )

		{

			value.x = value.x.IncrementDegrees( increment );

			value.y = value.y.IncrementDegrees( increment );

			value.z = value.z.IncrementDegrees( increment );

			value.w = value.w.IncrementDegrees( increment );

			

			return value;

		}

	}

}
