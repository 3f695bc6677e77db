/*
 * Holds one glyph's integer placement values and float uv values as plain fields. They can be
 * copied from another Character, written to a string-keyed dictionary, and read back through a
 * DictionaryReader. Serialize and Deserialize use the same key names, so a round trip restores
 * every field.
 */
#region Imports
using System;
using System.Collections.Generic;
using ValneZo.JSON;
using UnityEngine;
#endregion

namespace ValneZo.Font
{
	[Serializable]
	[ExcludeFromReferences]
	public class Character : ISerializeJSON
	{
		public int x = 0;
		public int y = 0;
		public int width = 0;
		public int height = 0;
		public int offsetX = 0;
		public int offsetY = 0;
		public int advanceX = 0;
		public float u = 0;
		public float v = 0;
		public float uvWidth = 0;
		public float uvHeight = 0;

		/// <summary>
		/// A null source is ignored and leaves every field unchanged.
		/// </summary>
		public void Copy( Character __source )
		{
			if( __source != null )
			{
				this.x = __source.x;
				this.y = __source.y;
				this.width = __source.width;
				this.height = __source.height;
				this.offsetX = __source.offsetX;
				this.offsetY = __source.offsetY;
				this.advanceX = __source.advanceX;
				this.u = __source.u;
				this.v = __source.v;
				this.uvWidth = __source.uvWidth;
				this.uvHeight = __source.uvHeight;
			}
		}

		public Dictionary<string, object> Serialize()
		{
			return new Dictionary<string, object>()
			{
				{ "x", x },
				{ "y", y },
				{ "width", width },
				{ "height", height },
				{ "offsetX", offsetX },
				{ "offsetY", offsetY },
				{ "advanceX", advanceX },
				{ "u", u },
				{ "v", v },
				{ "uvWidth", uvWidth },
				{ "uvHeight", uvHeight },
			};
		}

		/// <summary>
		/// Any key that is missing reads as 0, so a partial dictionary still gives a usable glyph.
		/// </summary>
		public void Deserialize( DictionaryReader reader )
		{
			x = reader.GetInt("x", 0);
			y = reader.GetInt("y", 0);
			width = reader.GetInt("width", 0);
			height = reader.GetInt("height", 0);
			offsetX = reader.GetInt("offsetX", 0);
			offsetY = reader.GetInt("offsetY", 0);
			advanceX = reader.GetInt("advanceX", 0);
			u = reader.GetFloat("u", 0);
			v = reader.GetFloat("v", 0);
			uvWidth = reader.GetFloat("uvWidth", 0);
			uvHeight = reader.GetFloat("uvHeight", 0);
		}
	}
}
