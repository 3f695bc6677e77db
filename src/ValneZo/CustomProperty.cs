/*
 * Serializable class holding a single int field, kek.
 */
using UnityEngine;

namespace ValneZo
{
	[System.Serializable]
	public class CustomProperty
	{
		public int kek;
	}
}
