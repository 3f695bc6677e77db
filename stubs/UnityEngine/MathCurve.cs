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

		/// Adds a key; returns its index, or -1 when a key already sits at that time.
		public int AddKey(Keyframe key)
		{
			for (int i = 0; i < m_Keys.Count; i++)
			{
				if (m_Keys[i].time == key.time)
					return -1;
			}
			int index = 0;
			while (index < m_Keys.Count && m_Keys[index].time < key.time)
				index++;
			m_Keys.Insert(index, key);
			return index;
		}

		/// Adds a key whose tangents follow the curve's slope there (as the editor's smooth keys do).
		public int AddKey(float time, float value)
		{
			float slope = 0f;
			if (m_Keys.Count > 0)
			{
				const float h = 0.0001f;
				slope = (Evaluate(time + h) - Evaluate(time - h)) / (2f * h);
			}
			return AddKey(new Keyframe(time, value, slope, slope));
		}

		public int MoveKey(int index, Keyframe key)
		{
			m_Keys.RemoveAt(index);
			int newIndex = AddKey(key);
			if (newIndex == -1)
			{
				m_Keys.Insert(index, key);
				SortKeys();
				return m_Keys.IndexOf(key);
			}
			return newIndex;
		}

		public void RemoveKey(int index)
		{
			m_Keys.RemoveAt(index);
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

		public void SmoothTangents(int index, float weight)
		{
			if (index < 0 || index >= m_Keys.Count)
				return;
			Keyframe key = m_Keys[index];
			float slope = 0f;
			if (index > 0 && index < m_Keys.Count - 1)
			{
				Keyframe prev = m_Keys[index - 1];
				Keyframe next = m_Keys[index + 1];
				float dx1 = key.time - prev.time;
				float dx2 = next.time - key.time;
				float s1 = dx1 != 0f ? (key.value - prev.value) / dx1 : 0f;
				float s2 = dx2 != 0f ? (next.value - key.value) / dx2 : 0f;
				slope = (s1 + s2) * 0.5f;
			}
			key.inTangent = slope;
			key.outTangent = slope;
			m_Keys[index] = key;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}
}
