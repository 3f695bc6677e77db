using UnityEngine;
using System.Globalization;

namespace ValneZo
{
	public static class ColorUtility
	{
		/// <summary>
		/// Gets the hex representation from a value between 0 and 15
		/// </summary>
		/// <returns>The hex digit, or "FF" when the value is out of range.</returns>
		public static string GetHex(int number)
		{
			string hex = "0123456789ABCDEF";
			// Negative numbers are not guarded here and would throw on indexing.
			if (number < hex.Length) return string.Empty + hex[number];

			// Returns two characters, so an out-of-range digit makes the hex string longer than
			// expected.
			return "FF";
		}

		/// <summary>
		/// Returns the hex representation of the passed color
		/// </summary>
		/// <returns>The hex representation as a string e.g 09F7AC</returns>
		public static string ColorToHex(Color color, bool includeHashSymbol = false)
		{
			float r = color.r * 255;
			float g = color.g * 255;
			float b = color.b * 255;
			float a = color.a * 255;

			// Each channel splits into high and low digits: 172 gives 10 and 12, so AC.
			string Rhex = GetHex(Mathf.FloorToInt(r / 16));
			string Rhex2 = GetHex(Mathf.FloorToInt(r % 16));

			string Ghex = GetHex(Mathf.FloorToInt(g / 16));
			string Ghex2 = GetHex(Mathf.FloorToInt(g % 16));

			string Bhex = GetHex(Mathf.FloorToInt(b / 16));
			string Bhex2 = GetHex(Mathf.FloorToInt(b % 16));

			string Ahex = GetHex(Mathf.FloorToInt(a / 16));
			string Ahex2 = GetHex(Mathf.FloorToInt(a % 16));

			string result = Rhex + Rhex2 + Ghex + Ghex2 + Bhex + Bhex2 + Ahex + Ahex2;

			return (includeHashSymbol ? "#" : string.Empty) + result;
		}

		/// <summary>
		/// Converts a hex string in the format RRGGBB or RRGGBBAA to the corresponding Unity Color
		/// </summary>
		/// <returns>The Unity color representing the hex string</returns>
		public static Color HexToColor(string hex)
		{
			if (!string.IsNullOrEmpty(hex))
			{
				// If this starts with a '#' then remove it
				if (hex.StartsWith("#"))
				{
					hex = hex.Substring(1);
				}

				// Test to make sure we have a valid RRGGBB string
				if (hex.Length >= 6)
				{
					// Convert each pair into a float between 0.0f and 1.0f
					string RHex = hex.Substring(0, 2);
					string GHex = hex.Substring(2, 2);
					string BHex = hex.Substring(4, 2);

					int R, G, B;
					// A pair that fails to parse leaves that channel at 0 rather than rejecting
					// the string.
					int.TryParse(RHex, NumberStyles.HexNumber, null, out R);
					int.TryParse(GHex, NumberStyles.HexNumber, null, out G);
					int.TryParse(BHex, NumberStyles.HexNumber, null, out B);

					// Set a default opacity for our color
					float A = 1;

					// If we have an AA pair then convert it to a float, 0.0f to 1.0f e.g 00 to FF
					if (hex.Length >= 8)
					{
						string AHex = hex.Substring(6, 2);
						int value = 0;
						int.TryParse(AHex, NumberStyles.HexNumber, null, out value);
						// 80 hex is 128, giving alpha about 0.502.
						A = (float)value / 255.0f;
					}

					// InverseLerp maps 0 to 255 into 0 to 1, e.g. 51 becomes 0.2.
					float r = Mathf.InverseLerp(0, 255, R);
					float g = Mathf.InverseLerp(0, 255, G);
					float b = Mathf.InverseLerp(0, 255, B);

					return new Color(r, g, b, A);
				}
			}

			// Catches invalid hex settings
			return UnityEngine.Color.white;
		}
	}
}
