/*
 * Builds one word as an ordered list of characters, each paired with its color, and keeps a
 * running width. Add appends a character and adds its advanceX to the width. Reset empties the
 * list and sets the width back to zero.
 */
using System.Collections.Generic;

using UnityEngine;

namespace ValneZo.Font
{
	public class Word
	{
		int _currentWidth;

		List<FormattedCharacter> _characters = new List<FormattedCharacter>();

		public struct FormattedCharacter
		{
			public Character character;
			public Color color;

			public FormattedCharacter(Character __character, Color __color)
			{
				this.character = __character;
				this.color = __color;
			}
		}

		public Word()
		{
		}

		public void Add(Character __character, Color __color)
		{
			this._characters.Add(new FormattedCharacter(__character, __color));
			this._currentWidth += __character.advanceX;
		}

		public void Reset()
		{
			this._characters.Clear();
			this._currentWidth = 0;
		}

		public int width { get { return this._currentWidth; } }

		/// <summary>
		/// Returns the live list, so editing it directly does not change width.
		/// </summary>
		public List<FormattedCharacter>	characters	{ get { return this._characters; } }
	}
}
