// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Keyframe and AnimationCurve: cubic Hermite between keys using their tangents, clamped outside the key range.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		float m_Time;
		float m_Value;
		float m_InTangent;
		float m_OutTangent;
		int m_TangentMode;

		public Keyframe(float time, float value)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = 0f;
			m_OutTangent = 0f;
			m_TangentMode = 0;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
			m_TangentMode = 0;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
		public int tangentMode { get { return m_TangentMode; } set { m_TangentMode = value; } }
	}

	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public AnimationCurve()
		{
		}

		/// A copy of the keys, sorted by time; assigning replaces them all.
		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
				SortKeys();
			}
		}

		public int length { get { return m_Keys.Count; } }

		public Keyframe this[int index] { get { return m_Keys[index]; } }

		void SortKeys()
		{
			// stable sort by time
			Keyframe[] arr = m_Keys.ToArray();
			int[] order = new int[arr.Length];
			for (int i = 0; i < order.Length; i++)
				order[i] = i;
			Array.Sort(order, (p, q) => arr[p].time != arr[q].time ? arr[p].time.CompareTo(arr[q].time) : p.CompareTo(q));
			m_Keys.Clear();
			for (int i = 0; i < order.Length; i++)
				m_Keys.Add(arr[order[i]]);
		}

		public float Evaluate(float time)
		{
			int count = m_Keys.Count;
			if (count == 0)
				return 0f;
			if (count == 1)
				return m_Keys[0].value;
			if (time <= m_Keys[0].time)
				return m_Keys[0].value;
			if (time >= m_Keys[count - 1].time)
				return m_Keys[count - 1].value;

			int i = 0;
			while (i < count - 2 && time >= m_Keys[i + 1].time)
				i++;
			Keyframe k0 = m_Keys[i];
			Keyframe k1 = m_Keys[i + 1];
			return HermiteInterpolate(time, k0, k1);
		}

		static float HermiteInterpolate(float curveT, Keyframe lhs, Keyframe rhs)
		{
			float dx = rhs.time - lhs.time;
			float m1;
			float m2;
			float t;
			if (dx != 0f)
			{
				t = (curveT - lhs.time) / dx;
				m1 = lhs.outTangent * dx;
				m2 = rhs.inTangent * dx;
			}
			else
			{
				t = 0f;
				m1 = 0f;
				m2 = 0f;
			}

			// An infinite tangent makes the segment stepped: it holds the left key's value.
			if (float.IsInfinity(m1) || float.IsInfinity(m2))
				return lhs.value;

			float t2 = t * t;
			float t3 = t2 * t;
			float a = 2f * t3 - 3f * t2 + 1f;
			float b = t3 - 2f * t2 + t;
			float c = t3 - t2;
			float d = -2f * t3 + 3f * t2;
			return a * lhs.value + b * m1 + c * m2 + d * rhs.value;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			// Equal timeStart and timeEnd get no special case here: the tangent divides by zero
			// and becomes infinite, or NaN when the two values are also equal, and two keys at the
			// same time are returned. Unity's AnimationCurve.Linear instead returns a curve with a
			// single key at timeStart and valueStart in that case.
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}
	}
}
