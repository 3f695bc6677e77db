/*
 * Anything whose color can be read and set.
 */
using UnityEngine;

namespace ValneZo
{
	public interface IColorable
	{
		Color color { get; set; }
	}
}
