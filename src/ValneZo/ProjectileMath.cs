/*
 * Closed-form projectile formulas under constant gravity with no drag, with angles in degrees
 * unless noted, plus two routines that draw a trajectory between two world points. The drawing
 * routines measure the horizontal and vertical gaps and take the high-arc launch angle from
 * AngleToHitPoint. They get the flight time from TimeOfFlight and sample PositionAtTime at equal
 * time steps, joining the samples with lines.
 */
using UnityEngine;

namespace ValneZo
{
	public static class ProjectileMath
	{

		public const float gravity = 9.81f;

		/// <summary>
		/// Flat-ground range at 45°, v²/g; for example, velocity 10 gives about 10.19.
		/// </summary>
		public static float DistanceTraveled(float velocity)
		{
			return Mathf.Pow(velocity, 2) / gravity;
		}

		/// <summary>
		/// Horizontal distance divided by horizontal speed; for example, velocity 10, distance 10
		/// and angle 60° give 10 / 5 = 2 seconds.
		/// </summary>
		public static float TimeOfFlight(float velocity, float distance, float angle)
		{
			return distance / (velocity * Mathf.Cos(angle * Mathf.Deg2Rad));
		}

		public static float AngleOfReach(float velocity, float distance)
		{
			// Returns radians, unlike the other methods; the ratio must lie in -1..1, or Asin
			// yields NaN.
			return 0.5f * Mathf.Asin((gravity * distance) / Mathf.Pow(velocity, 2));
		}

		public static float HeightAtDistance(float velocity, float distance, float angle, float startHeight)
		{
			// Computes y = h + x·tanθ − g·x² / (2·(v·cosθ)²).
			float power = Mathf.Pow(velocity * Mathf.Cos(angle * Mathf.Deg2Rad), 2) * 2;
			return startHeight + distance * Mathf.Tan(angle * Mathf.Deg2Rad) - (gravity * Mathf.Pow(distance, 2)) / power;
		}

		/// <summary>
		/// Calculates the angle to hitpoint.
		/// angle.x = angle over horizon (maximal trajectory horizontal end position above horizon of startheight)
		/// angle.y = angle under horizon (maximal trajectory horizontal end position under horizon of startheight)
		/// </summary>
		/// <returns>The angle to hit point.</returns>
		/// <param name="velocity">Velocity.</param>
		/// <param name="lenght">Distance.</param>
		/// <param name="height">Height.</param>
		public static Vector2 AngleToHitPoint(float velocity, float lenght, float height)
		{
			// Discriminant of the launch-angle formula; it is negative when the target is out of
			// reach at this velocity, which makes both angles NaN. For example, velocity 10,
			// length 5 and height 0 give 10000 − 9.81·245.25 ≈ 7594, whose square root is about
			// 87.1, yielding about 75.3° and 14.7°.
			var squrt = Mathf.Pow(velocity, 4) - gravity * (gravity * Mathf.Pow(lenght, 2) + 2 * height * Mathf.Pow(velocity, 2));
			var angle = Mathf.Pow(velocity, 2) + Mathf.Sqrt(squrt);
			var angle2 =Mathf.Pow(velocity, 2) - Mathf.Sqrt(squrt);
			var bottom = (gravity * lenght );
			return new Vector2(Mathf.Atan(angle / bottom) * Mathf.Rad2Deg, Mathf.Atan(angle2 / bottom) * Mathf.Rad2Deg);
		}
			
		/// <summary>
		/// Calculates the range.
		/// Only usable for horizontal positions (same height)
		/// </summary>
		/// <returns>The range.</returns>
		/// <param name="velocity">Velocity.</param>
		/// <param name="angle">Angle.</param>
		public static float Range(float velocity, float angle)
		{
			// Same-height range, v²·sin(2θ)/g; for example, 10 at 45° gives about 10.19, the same
			// as DistanceTraveled.
			return (Mathf.Pow(velocity, 2) * Mathf.Sin(2 * angle * Mathf.Deg2Rad)) / gravity;
		}

		public static float HorizontalPosition(float velocity, float angle, float time)
		{
			return velocity * time * Mathf.Cos(angle * Mathf.Deg2Rad);
		}

		static float VerticalPosition(float velocity, float angle, float startHeight, float time)
		{
			// Start height, plus vertical launch speed times t, minus ½gt².
			return startHeight + velocity * time * Mathf.Sin(angle * Mathf.Deg2Rad) - (0.5f * gravity * Mathf.Pow(time, 2));
		}

		public static Vector2 PositionAtTime(float velocity, float angle, float startHeight, float time)
		{
			var x = HorizontalPosition(velocity, angle, time);
			var y = VerticalPosition(velocity, angle, startHeight, time);

			return new Vector2(x,y);
		}

		public static Vector3 PositionAtTime(float velocity, float angle, Vector3 startPosition, Vector3 endPosition, float time)
		{
		
			var direction = (endPosition - startPosition);
			// Only the XZ direction is used; when start and end share x and z it normalizes to
			// zero, and the point stays above the start.
			var normDirection = new Vector3(direction.x, 0, direction.z).normalized;
	
			var trajectoryPosition = PositionAtTime(velocity, angle, startPosition.y, time);
			var trajectoryRelativePosition = new Vector3(trajectoryPosition.x, trajectoryPosition.y);
			var newPosition = new Vector3(startPosition.x, trajectoryPosition.y, startPosition.z);
			
			// Moves along that direction by the trajectory's horizontal distance; the 2D y is
			// already the world height because it started at startPosition.y.
			newPosition += normDirection * trajectoryRelativePosition.x;
			
			return newPosition;
		}

		public static void DrawProjectileGUI(Vector3 fromPosition, Vector3 toPosition, float velocity, float subDiv = 10) 
		{
			var startPos = fromPosition;
			
			var lastPos = fromPosition;
			
			var direction = (toPosition - fromPosition);
			var normDirection = new Vector3(direction.x, 0, direction.z);
			var lenght = normDirection.magnitude;
			// direction.y is the target's height above the start; angle.x, the high arc, is the
			// angle used for drawing.
			var angle = ProjectileMath.AngleToHitPoint(velocity, lenght, direction.y);
			var flytime = ProjectileMath.TimeOfFlight(velocity, lenght, angle.x);
			
			DebugGUI.WritePosition(startPos + new Vector3(0, -0.001f, 0), "dist: " + lenght + "\nVel: " + velocity + "\nAngle: " + Mathf.FloorToInt(angle.x));
			DebugGUI.WriteLine(fromPosition, toPosition);
			
			// Equal time steps; subDiv 20 gives 20 segments, and the last one ends at the target's
			// horizontal distance.
			var timePer = flytime / subDiv;
			var currentTime = 0f;
			for (int i = 1; i <= subDiv; i++)
			{
				currentTime = i * timePer;
				var currentPos = ProjectileMath.PositionAtTime(velocity, angle.x, startPos, toPosition, currentTime);
				
				DebugGUI.WriteLine(lastPos, currentPos);
				lastPos = currentPos;
			}
		}

		public static void DrawProjectileGizmo(Vector3 fromPosition, Vector3 toPosition, float velocity, float subDiv = 10) 
		{
			var startPos = fromPosition;
			
			var lastPos = fromPosition;
			
			var direction = (toPosition - fromPosition);
			var normDirection = new Vector3(direction.x, 0, direction.z);
			var lenght = normDirection.magnitude;
			var angle = ProjectileMath.AngleToHitPoint(velocity, lenght, direction.y);
			var flytime = ProjectileMath.TimeOfFlight(velocity, lenght, angle.x);
			
			var timePer = flytime / subDiv;
			var currentTime = 0f;
			for (int i = 1; i <= subDiv; i++)
			{
				currentTime = i * timePer;
				var currentPos = ProjectileMath.PositionAtTime(velocity, angle.x, startPos, toPosition, currentTime);
				// Gizmos draw only when called from gizmo callbacks such as OnDrawGizmos.
				Gizmos.DrawLine(lastPos, currentPos);
				lastPos = currentPos;
			}
		}
	}

}
