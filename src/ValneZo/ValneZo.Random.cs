/*
 * Static random helpers that mostly forward to UnityEngine.Random and so share its global seed;
 * byte fills use System.Random instances that SetSeed does not affect. Vector, color and rotation
 * ranges draw each component independently. Three serializable classes hold per-axis Min and Max
 * values with a Use flag, and the two vector classes report whether any axis is in use.
 */
using UnityEngine;
using ValneZo.Save;
using System;

namespace ValneZo {

	public class Random {
	
		private static readonly System.Random StaticSystemRandom = new System.Random();
		
		/// <summary>
		/// Int ranges exclude the maximum, so this yields 0 to int.MaxValue − 1.
		/// </summary>
		public static int Next()
		{
			return NextInt(int.MaxValue);
		}
		
		/// <summary>
		/// Float ranges include both ends, so this yields 0 to float.MaxValue.
		/// </summary>
		public static float NextFloat()
		{
			return NextFloat(float.MaxValue);
		}
		
		public static int NextInt(int maxValue)
		{
			return Range(0, maxValue);
		}
		
		public static float NextFloat(float maxValue)
		{
			return Range(0, maxValue);
		}
		
		public static int Range(int minValue, int maxValue)
		{
			return UnityEngine.Random.Range(minValue, maxValue);
		}
		
		public static float Range(float minValue, float maxValue)
		{
			return UnityEngine.Random.Range(minValue, maxValue);
		}
	
		/// <summary>
		/// Returns false instead of throwing when buffer is null.
		/// </summary>
		public static bool NextBytes(byte[] buffer)
		{
			try
			{
				StaticSystemRandom.NextBytes(buffer);
			}
			catch (ArgumentNullException e)
			{
				Debug.LogWarning(e.Message);
					
				return false;
			}
			
			return true;
		}
	
		/// <summary>
		/// The same seed always fills the same bytes; a new generator per call leaves the shared
		/// generator untouched.
		/// </summary>
		public static bool NextBytesFromSeed(byte[] buffer, int seed)
		{
			try
			{
				new System.Random(seed).NextBytes(buffer);
			}
			catch (ArgumentNullException e)
			{
				Debug.LogWarning(e.Message);
					
				return false;
			}
			
			return true;
		}
	
		public static double NextDouble ()
		{
			return UnityEngine.Random.value;
		}
	
		public static Vector2 NextVector2()
		{
			return UnityEngine.Random.insideUnitCircle;
		}
	
		public static Vector2I Range(Vector2I minValue, Vector2I maxValue)
		{
			// Each axis uses the int overload, so the maximum components are excluded.
			var x = Range(minValue.x, maxValue.x);
			var y = Range(minValue.y, maxValue.y);
			
			return new Vector2I(x, y);
		}
	
		public static Vector2 Range(Vector2 minValue, Vector2 maxValue)
		{
			var x = Range(minValue.x, maxValue.x);
			var y = Range(minValue.y, maxValue.y);
		
			return new Vector2(x, y);
		}
	
		public static Vector3 NextVector3()
		{
			return UnityEngine.Random.insideUnitSphere;
		}
	
		public static Vector3 Range(Vector3 minValue, Vector3 maxValue)
		{
			var x = Range(minValue.x, maxValue.x);
			var y = Range(minValue.y, maxValue.y);
			var z = Range(minValue.z, maxValue.z);
		
			return new Vector3(x, y, z);
		}
	
		public static Color NextColor()
		{
			// insideUnitSphere components run from −1 to 1, so color channels can come out
			// negative.
			var vector = NextVector3();
		
			return new Color(vector.x, vector.y, vector.z);
		}
	
		public static Color Range(Color minValue, Color maxValue)
		{
			var vector = Range(new Vector3(minValue.r, minValue.g, minValue.b), new Vector3(maxValue.r, maxValue.g, maxValue.b));
		
			return new Color(vector.x, vector.y, vector.z);
		}
	
		public static Vector3 NextVector3Edge()
		{
			return UnityEngine.Random.onUnitSphere;
		}
	
		public static Quaternion NextQuaternion()
		{
			return UnityEngine.Random.rotation;
		}
	
		public static Quaternion Range(Quaternion minValue, Quaternion maxValue)
		{
			// Each Euler component is drawn between the two rotations' eulerAngles values, which
			// Unity reports in the range 0 to 360.
			var min = minValue.eulerAngles;
			var max = maxValue.eulerAngles;
		
			var x = Range(min.x, max.x);
			var y = Range(min.y, max.y);
			var z = Range(min.z, max.z);
		
			return Quaternion.Euler(x, y, z);
		}
	
		public static int GetSeed()
		{
			return UnityEngine.Random.seed;
		}
	
		public static void SetSeed(int seed)
		{
			// Affects the UnityEngine.Random calls here but not NextBytes.
			UnityEngine.Random.seed = seed;
		}
	}
	
	
		/// <summary>
		/// Serializable, so Unity can store and edit these fields in the inspector.
		/// </summary>
		[System.Serializable]
	public class RandomFloat
	{
		public bool Use;
		public float Min;
		public float Max;
	}
	
		[System.Serializable]
	public class RandomVector2
	{
		public RandomFloat X = new RandomFloat();
		public RandomFloat Y = new RandomFloat();
		
		public bool IsUse()
		{
			// True if either axis has Use set.
			return X.Use || Y.Use;
		}
	}
	
		[System.Serializable]
	public class RandomVector3
	{
		public RandomFloat X = new RandomFloat();
		public RandomFloat Y = new RandomFloat();
		public RandomFloat Z = new RandomFloat();
	
		public bool IsUse()
		{
			return X.Use || Y.Use || Z.Use;
		}
	}
}
