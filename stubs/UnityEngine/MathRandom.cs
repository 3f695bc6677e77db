// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Random: a seedable xorshift128 generator; int Range excludes max, float Range and value include it.
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		static uint s_X, s_Y, s_Z, s_W;
		static int s_Seed;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		static void InitState(int seed)
		{
			s_Seed = seed;
			s_X = (uint)seed;
			s_Y = s_X * 1812433253u + 1u;
			s_Z = s_Y * 1812433253u + 1u;
			s_W = s_Z * 1812433253u + 1u;
		}

		static uint NextUInt()
		{
			uint t = s_X ^ (s_X << 11);
			s_X = s_Y;
			s_Y = s_Z;
			s_Z = s_W;
			s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
			return s_W;
		}

		/// The seed last set (or the one the generator started from).
		public static int seed
		{
			get { return s_Seed; }
			set { InitState(value); }
		}

		/// A number between 0 and 1, both included.
		public static float value
		{
			get { return (NextUInt() & 0x007FFFFFu) / 8388607f; }
		}

		/// min <= result <= max.
		public static float Range(float min, float max)
		{
			float t = value;
			return t * max + (1f - t) * min;
		}

		/// min <= result < max (or max < result <= min when max is smaller); min when they are equal.
		public static int Range(int min, int max)
		{
			if (min < max)
				return (int)(min + (long)(NextUInt() % (uint)((long)max - min)));
			if (min > max)
				return (int)(min - (long)(NextUInt() % (uint)((long)min - max)));
			return min;
		}

		public static float RandomRange(float min, float max)
		{
			return Range(min, max);
		}

		/// A uniformly distributed point inside the circle of radius 1.
		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, Mathf.PI * 2f);
				float radius = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
		}

		/// A uniformly distributed point on the sphere of radius 1.
		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, Mathf.PI * 2f);
				float r = Mathf.Sqrt(Mathf.Max(0f, 1f - z * z));
				return new Vector3(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r, z);
			}
		}

		/// A uniformly distributed point inside the sphere of radius 1.
		public static Vector3 insideUnitSphere
		{
			get
			{
				float radius = (float)Math.Pow(value, 1.0 / 3.0);
				return onUnitSphere * radius;
			}
		}

		/// A uniformly distributed rotation.
		public static Quaternion rotation
		{
			get
			{
				double u1 = value;
				double u2 = value * Math.PI * 2.0;
				double u3 = value * Math.PI * 2.0;
				double a = Math.Sqrt(1.0 - u1);
				double b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
