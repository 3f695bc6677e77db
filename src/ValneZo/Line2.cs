using UnityEngine;

namespace ValneZo
{
	/// <summary>
	/// Infinite 2D line through two points.
	/// </summary>
	public struct Line2
	{
		private Vector2 start;
		private Vector2 end;

		public Line2( Vector2 start, Vector2 end )
		{
			this.start = start;
			this.end = end;
		}

		/// <summary>
		/// Distance of the point from the infinite line.
		/// </summary>
		public static float InfLinePointDistance( Line2 line, Vector2 point )
		{
			return Mathf.Sqrt( InfLinePointSqrDistance( line, point ) );
		}

		public static float InfLinePointSqrDistance( Line2 line, Vector2 point )
		{
			var direction = line.end - line.start;
			var offset = point - line.start;
			var lengthSquared = direction.x * direction.x + direction.y * direction.y;

			// The 2D cross product is the parallelogram area; divided by the base it is the height.
			var cross = direction.x * offset.y - direction.y * offset.x;
			return ( cross * cross ) / lengthSquared;
		}
	}
}
