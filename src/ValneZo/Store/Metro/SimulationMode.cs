/*
 * Store simulation runs either automatically or interactively, and Automatic is zero.
 */
using System;
using UnityEngine;

namespace ValneZo.Store.Metro
{
	[Serializable]
	public enum SimulationMode
	{
		Automatic,
		Interactive
	}
}
