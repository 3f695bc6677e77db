/*
 * A sizable sprite tied to a SpriteSet and identified by a GUID string.
 */
using UnityEngine;

namespace ValneZo
{
	public interface ISprite : ISizable
	{
		SpriteSet	spriteSet{ get; set; }
		
		string		spriteGUID{ get; set; }
	}
}
