/*
 * A GUI element with capitalized Size and Offset properties that can be read and written.
 */
using UnityEngine;

namespace ValneZo
{
	public interface IGUIComponent
	{
		Vector2 Size { get; set; }
		Vector3 Offset { get; set; }
	}
}
