using UnityEngine;



namespace ValneZo

{



	/// <summary>
	/// Integer-vector counterparts of the Vector2 helpers for Vector2I. Clamping, angle wrapping
	/// and DebugLog delegate per component to the scalar extensions of the component type.
	/// </summary>
	public static class Vector2IExtension

	{

		const string DebugText = "V2({0}. {1}. m: {2})";



		public static string DebugLog( this Vector2I vector )

		{

			return string.Format( DebugText, vector.x.DebugLog(), vector.y.DebugLog(), vector.magnitude.DebugLog() );

		}



		public static bool IsNaN( this Vector2I value )

		{

			return float.IsNaN( value.x ) || float.IsNaN( value.y );

		}

				

		/// <summary>
		/// One scalar range applies to both axes. The defaults span the whole int range.
		/// </summary>
		public static Vector2I Clamp( this Vector2I value, int minimum = int.MinValue, int maximum = int.MaxValue )

		{

			value.x = value.x.Clamp( minimum, maximum );

			value.y = value.y.Clamp( minimum, maximum );

						

			return value;

		}

				

		/// <summary>
		/// Each axis gets its own bounds, taken from the matching component of minimum and maximum.
		/// </summary>
		public static Vector2I Clamp( this Vector2I value, Vector2I minimum, Vector2I maximum )

		{

			value.x = value.x.Clamp( minimum.x, maximum.x );

			value.y = value.y.Clamp( minimum.y, maximum.y );

						

			return value;

		}

		

		/// <summary>
		/// Wraps each of the two components through ClampBetween0And360WithWrap.
		/// </summary>
		public static Vector2I ClampVector3Between0And360( this Vector2I value )

		{

			value.x = value.x.ClampBetween0And360WithWrap();

			value.y = value.y.ClampBetween0And360WithWrap();

						

			return value;

		}



		/// <summary>
		/// X stays in X, y moves to Z, and yValue fills the Y component of the Vector3I.
		/// </summary>
		public static Vector3I Vector3XZ( this Vector2I value, int yValue = 0 )

		{

			return new Vector3I( value.x, yValue, value.y );

		}

		

		public static Vector3I Vector3YZ( this Vector2I value, int xValue = 0 )

		{

			return new Vector3I( xValue, value.x, value.y );

		}

	}

}
