/*
 * A settable flag for whether an element is scaled down at low resolution.
 */
using UnityEngine;

namespace ValneZo
{
	public interface IDownScale
	{
		bool downScaleLowRes { get; set; }
	}
}
