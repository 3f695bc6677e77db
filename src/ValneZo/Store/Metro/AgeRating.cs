/*
 * Store age ratings whose numeric values equal the minimum age, from 3 to 18.
 */
using System;
using UnityEngine;

namespace ValneZo.Store.Metro
{
	[Serializable]
	public enum AgeRating
	{
		suitableForYoungChildren3 = 3,
		suitableForAges7 = 7,
		suitableForAges12 = 12,
		suitableForAges16 = 16,
		suitableForAdultsOnly = 18
	}
}
