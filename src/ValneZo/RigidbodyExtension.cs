/*
 * Extension methods that compute one tween sample with the Math helpers and pass it to
 * Rigidbody.MovePosition or MoveRotation. The caller supplies start, end and t on each step, and
 * the body is moved through the rigidbody. The names follow the Math curves: Sinerp eases the end,
 * Coserp eases the start, Berp bounces and Clerp wraps each component at 360.
 */
using UnityEngine;

namespace ValneZo
{
	/// <summary>
	/// Steps a rigidbody along a tween, as Move and Rotate call it each frame.
	/// </summary>
	public static class RigidbodyExtension
	{
		public static void LerpMovePosition( this Rigidbody rigidbody, Vector3 start, Vector3 end, float t ) { rigidbody.MovePosition( Math.Vector3Lerp( start, end, t ) ); }
		public static void HermiteMovePosition( this Rigidbody rigidbody, Vector3 start, Vector3 end, float t ) { rigidbody.MovePosition( Math.Vector3Hermite( start, end, t ) ); }
		public static void SinerpMovePosition( this Rigidbody rigidbody, Vector3 start, Vector3 end, float t ) { rigidbody.MovePosition( Math.Vector3Sinerp( start, end, t ) ); }
		public static void CoserpMovePosition( this Rigidbody rigidbody, Vector3 start, Vector3 end, float t ) { rigidbody.MovePosition( Math.Vector3Coserp( start, end, t ) ); }
		public static void BerpMovePosition( this Rigidbody rigidbody, Vector3 start, Vector3 end, float t ) { rigidbody.MovePosition( Math.Vector3Berp( start, end, t ) ); }
		public static void ClerpMovePosition( this Rigidbody rigidbody, Vector3 start, Vector3 end, float t ) { rigidbody.MovePosition( Math.Vector3Clerp( start, end, t ) ); }
		public static void SmoothStepMovePosition( this Rigidbody rigidbody, Vector3 start, Vector3 end, float t ) { rigidbody.MovePosition( Math.Vector3SmoothStep( start, end, t ) ); }
		/// <summary>
		/// Lerps the Euler angles as plain numbers and then converts them, so 350 to 10 degrees
		/// passes back through 180.
		/// </summary>
		public static void LerpMoveRotation( this Rigidbody rigidbody, Vector3 start, Vector3 end, float t ) { rigidbody.MoveRotation( Quaternion.Euler( Math.Vector3Lerp( start, end, t ) ) ); }
		/// <summary>
		/// Quaternion.Lerp clamps t to 0..1 and normalizes the result.
		/// </summary>
		public static void LerpMoveRotation( this Rigidbody rigidbody, Quaternion start, Quaternion end, float t ) { rigidbody.MoveRotation( Quaternion.Lerp( start, end, t ) ); }
	}
}
