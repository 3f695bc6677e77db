/*
 * A sizable element: size, offset, a read-only actualOffset, and local position, Euler angles and
 * scale.
 */
using UnityEngine;

namespace ValneZo
{
	public interface ISizable
	{
		Vector2		size { get; set; }

		Vector3		offset { get; set; }

		Vector3		actualOffset { get; }
		
		Vector3 	localPosition { get; set; }
		Vector3 	localEulerAngles { get; set; }
		Vector3 	localScale { get; set; }
	}
}
