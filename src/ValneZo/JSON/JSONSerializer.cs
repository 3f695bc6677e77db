/*
 * Converts between objects and JSON text in both directions. Serialize walks a value recursively
 * through WriteValue, which picks a writer by runtime type and hands containers to WriteObject or
 * WriteArray; those call back into WriteValue one indent level deeper. Deserializing wraps the
 * text in a CharacterBufferReader. ReadValue peeks at the next non-whitespace character and
 * dispatches to a reader that consumes its own opening character and stops on the character after
 * the value. Parse errors travel as the private ParseException, which only TryParse catches, so
 * the public methods log and return null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using UnityEngine;

namespace ValneZo.JSON
{
	/// <summary>
	/// Writes objects as JSON text and reads JSON text back into plain containers.
	/// Reading gives Dictionary&lt;string, object&gt; for objects, List&lt;object&gt; for arrays, string,
	/// long (integers) or double (other numbers), bool and null. Writing turns enums into their
	/// names and Vector3 into a space separated string, the forms DictionaryReader reads back.
	/// </summary>
	public static class JSONSerializer
	{
		#region serialize

		/// <summary>
		/// Returns the JSON text for the given value. Pretty output puts every member and element on
		/// its own line, indented with tabs.
		/// </summary>
		public static string Serialize(object __value, bool __pretty)
		{
			StringBuilder builder = new StringBuilder();
			WriteValue(builder, __value, __pretty, 0);

			return builder.ToString();
		}

		private static void WriteValue(StringBuilder __builder, object __value, bool __pretty, int __indent)
		{
			// Null is handled first, so the type tests below never see it.
			if (__value == null)
			{
				__builder.Append("null");
				return;
			}

			// The tests run in order and the first match wins. The string test must stay above the
			// IEnumerable fallback, because a string is enumerable and would otherwise be written
			// as an array of characters.
			string str = __value as string;
			if (str != null)
			{
				WriteString(__builder, str);
				return;
			}

			if (__value is bool)
			{
				__builder.Append((bool)__value ? "true" : "false");
				return;
			}

			// Enums are written by name, e.g. a member named Left becomes "Left", not its number.
			if (__value is Enum)
			{
				WriteString(__builder, __value.ToString());
				return;
			}

			if (__value is float)
			{
				WriteFloatingPoint(__builder, (float)__value);
				return;
			}

			if (__value is double)
			{
				WriteFloatingPoint(__builder, (double)__value);
				return;
			}

			if (__value is int || __value is long)
			{
				// The invariant culture keeps the sign and digits independent of the current
				// culture.
				__builder.Append(((IFormattable)__value).ToString(null, CultureInfo.InvariantCulture));
				return;
			}

			// Example: Vector3(1, 2.5, -3) is written as "1 2.5 -3".
			if (__value is Vector3)
			{
				Vector3 vector = (Vector3)__value;
				WriteString(__builder, FloatToString(vector.x) + " " + FloatToString(vector.y) + " " + FloatToString(vector.z));
				return;
			}

			// The object supplies its own dictionary through Serialize(), which is written as a
			// JSON object at the same indent.
			ISerializeJSON serializable = __value as ISerializeJSON;
			if (serializable != null)
			{
				WriteObject(__builder, serializable.Serialize(), __pretty, __indent);
				return;
			}

			DictionaryReader reader = __value as DictionaryReader;
			if (reader != null)
			{
				WriteObject(__builder, reader.dictionary, __pretty, __indent);
				return;
			}

			// IDictionary is also IEnumerable, so this test must stay above the array fallback.
			IDictionary dictionary = __value as IDictionary;
			if (dictionary != null)
			{
				WriteObject(__builder, dictionary, __pretty, __indent);
				return;
			}

			// Anything that matched none of the tests above is cast to IEnumerable and written as
			// an array.
			WriteArray(__builder, (IEnumerable)__value, __pretty, __indent);
		}

		private static void WriteObject(StringBuilder __builder, IDictionary __dictionary, bool __pretty, int __indent)
		{
			__builder.Append('{');

			// isFirst puts commas only between members, and after the loop tells whether any
			// member was written.
			bool isFirst = true;
			foreach (DictionaryEntry entry in __dictionary)
			{
				if (!isFirst)
				{
					__builder.Append(',');
				}
				isFirst = false;

				WriteNewLine(__builder, __pretty, __indent + 1);
				// Keys of any type become strings through the invariant culture, e.g. the int key
				// 5 becomes "5".
				WriteString(__builder, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
				__builder.Append(__pretty ? ": " : ":");
				WriteValue(__builder, entry.Value, __pretty, __indent + 1);
			}

			// Example, pretty: {"a":1} gives "{", a newline, a tab, "\"a\": 1", a newline and "}".
			// An empty dictionary gives "{}" with no newline, because isFirst stays true.
			if (!isFirst)
			{
				WriteNewLine(__builder, __pretty, __indent);
			}

			__builder.Append('}');
		}

		private static void WriteArray(StringBuilder __builder, IEnumerable __enumerable, bool __pretty, int __indent)
		{
			__builder.Append('[');

			bool isFirst = true;
			foreach (object item in __enumerable)
			{
				if (!isFirst)
				{
					__builder.Append(',');
				}
				isFirst = false;

				// Each element starts on its own line, one level deeper than the brackets.
				WriteNewLine(__builder, __pretty, __indent + 1);
				WriteValue(__builder, item, __pretty, __indent + 1);
			}

			if (!isFirst)
			{
				WriteNewLine(__builder, __pretty, __indent);
			}

			__builder.Append(']');
		}

		private static void WriteNewLine(StringBuilder __builder, bool __pretty, int __indent)
		{
			if (!__pretty)
			{
				return;
			}

			__builder.Append('\n');
			// Writes indent tabs after the '\n'; at indent 0 only the newline is written.
			__builder.Append('\t', __indent);
		}

		private static void WriteString(StringBuilder __builder, string __value)
		{
			__builder.Append('"');

			for (int i = 0; i < __value.Length; ++i)
			{
				char c = __value[i];

				switch (c)
				{
					case '"':
						__builder.Append("\\\"");
						break;
					case '\\':
						__builder.Append("\\\\");
						break;
					case '\b':
						__builder.Append("\\b");
						break;
					case '\f':
						__builder.Append("\\f");
						break;
					case '\n':
						__builder.Append("\\n");
						break;
					case '\r':
						__builder.Append("\\r");
						break;
					case '\t':
						__builder.Append("\\t");
						break;
					default:
						// Other control characters are written as \uXXXX.
						if (c < ' ')
						{
							__builder.Append("\\u");
							__builder.Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						}
						else
						{
							__builder.Append(c);
						}
						break;
				}
			}

			__builder.Append('"');
		}

		private static void WriteFloatingPoint(StringBuilder __builder, double __value)
		{
			// The "R" round-trip format gives text that parses back to the same double, with '.'
			// as the decimal point in every culture.
			__builder.Append(__value.ToString("R", CultureInfo.InvariantCulture));
		}

		private static void WriteFloatingPoint(StringBuilder __builder, float __value)
		{
			__builder.Append(FloatToString(__value));
		}

		private static string FloatToString(float __value)
		{
			// The value is formatted as a float, not widened to double, so 0.1f is written as
			// "0.1" rather than the longer digits of its double value.
			return __value.ToString("R", CultureInfo.InvariantCulture);
		}

		#endregion

		#region deserialize

		/// <summary>
		/// Parses text whose root is a JSON object.
		/// Returns null (and logs an error) if the text is not valid JSON or the root is not an object.
		/// </summary>
		public static Dictionary<string, object> DeserializeObject(string __json)
		{
			object root;
			// TryParse has already logged the reason.
			if (!TryParse(__json, out root))
			{
				return null;
			}

			// A valid root of another kind, such as an array or a number, is logged and null is
			// returned.
			Dictionary<string, object> dictionary = root as Dictionary<string, object>;
			if (dictionary == null)
			{
				Debug.LogError("JSON root is not an object.");
			}

			return dictionary;
		}

		/// <summary>
		/// Parses text whose root is a JSON array of objects. Elements that are not objects become null.
		/// Returns null (and logs an error) if the text is not valid JSON or the root is not an array.
		/// </summary>
		public static List<Dictionary<string, object>> DeserializeObjectArray(string __json)
		{
			object root;
			if (!TryParse(__json, out root))
			{
				return null;
			}

			List<object> array = root as List<object>;
			if (array == null)
			{
				Debug.LogError("JSON root is not an array.");
				return null;
			}

			List<Dictionary<string, object>> results = new List<Dictionary<string, object>>(array.Count);
			for (int i = 0; i < array.Count; ++i)
			{
				results.Add(array[i] as Dictionary<string, object>);
			}

			return results;
		}

		private static bool TryParse(string __json, out object __root)
		{
			__root = null;

			CharacterBufferReader buffer = new CharacterBufferReader(__json);

			try
			{
				__root = ReadValue(buffer);

				// After the root value only whitespace may follow; e.g. "{} x" fails here, while
				// "{} " succeeds.
				if (buffer.PeekNonWhitespace() >= 0)
				{
					throw new ParseException("unexpected text after the end", buffer);
				}
			}
			catch (ParseException e)
			{
				Debug.LogError("Could not parse JSON: " + e.Message);
				__root = null;
				return false;
			}

			return true;
		}

		private static object ReadValue(CharacterBufferReader __buffer)
		{
			// Peeks rather than reads, because each branch's reader consumes its own first
			// character.
			int ch = __buffer.PeekNonWhitespace();

			switch (ch)
			{
				case '{':
					return ReadObject(__buffer);
				case '[':
					return ReadArray(__buffer);
				case '"':
					return ReadString(__buffer);
				case 't':
					ReadLiteral(__buffer, "true");
					return true;
				case 'f':
					ReadLiteral(__buffer, "false");
					return false;
				case 'n':
					ReadLiteral(__buffer, "null");
					return null;
				// -1 is the reader's end-of-text value, reached on empty or all-whitespace input.
				case -1:
					throw new ParseException("unexpected end of text", __buffer);
			}

			// Only '-' or a digit can start a number; a leading '+' or '.' reaches the unexpected
			// character error below.
			if (ch == '-' || (ch >= '0' && ch <= '9'))
			{
				return ReadNumber(__buffer);
			}

			throw new ParseException("unexpected character '" + (char)ch + "'", __buffer);
		}

		private static Dictionary<string, object> ReadObject(CharacterBufferReader __buffer)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();

			// Consumes the opening brace.
			__buffer.ReadNonWhitespace();

			// Handles "{}" and "{ }" before the member loop, which requires a name.
			if (__buffer.PeekNonWhitespace() == '}')
			{
				__buffer.Read();
				return dictionary;
			}

			while (true)
			{
				if (__buffer.PeekNonWhitespace() != '"')
				{
					throw new ParseException("expected a member name", __buffer);
				}

				string key = ReadString(__buffer);

				// ReadNonWhitespace consumes the separator, so whitespace around ':' is allowed.
				if (__buffer.ReadNonWhitespace() != ':')
				{
					throw new ParseException("expected ':' after member name \"" + key + "\"", __buffer);
				}

				// A repeated name keeps the last value.
				dictionary[key] = ReadValue(__buffer);

				// Consumes the character after the value. '}' ends the object and ',' loops back
				// for the next name, so a trailing comma before '}' fails the name check.
				int ch = __buffer.ReadNonWhitespace();
				if (ch == '}')
				{
					return dictionary;
				}
				if (ch != ',')
				{
					throw new ParseException("expected ',' or '}' in object", __buffer);
				}
			}
		}

		private static List<object> ReadArray(CharacterBufferReader __buffer)
		{
			List<object> array = new List<object>();

			// Consumes the opening bracket.
			__buffer.ReadNonWhitespace();

			if (__buffer.PeekNonWhitespace() == ']')
			{
				__buffer.Read();
				return array;
			}

			while (true)
			{
				array.Add(ReadValue(__buffer));

				// Example: "[1,]" reads 1 and the comma, then ReadValue meets ']' and throws the
				// unexpected character error.
				int ch = __buffer.ReadNonWhitespace();
				if (ch == ']')
				{
					return array;
				}
				if (ch != ',')
				{
					throw new ParseException("expected ',' or ']' in array", __buffer);
				}
			}
		}

		private static string ReadString(CharacterBufferReader __buffer)
		{
			StringBuilder builder = new StringBuilder();

			// Consumes the opening quote.
			__buffer.ReadNonWhitespace();

			while (true)
			{
				// This is a plain Read, so whitespace inside the string is kept.
				int ch = __buffer.Read();

				if (ch < 0)
				{
					throw new ParseException("unterminated string", __buffer);
				}

				if (ch == '"')
				{
					return builder.ToString();
				}

				if (ch != '\\')
				{
					builder.Append((char)ch);
					continue;
				}

				// If the text ends after the backslash, ch is -1 and reaches the invalid escape
				// error.
				ch = __buffer.Read();
				switch (ch)
				{
					case '"':
						builder.Append('"');
						break;
					case '\\':
						builder.Append('\\');
						break;
					case '/':
						builder.Append('/');
						break;
					case 'b':
						builder.Append('\b');
						break;
					case 'f':
						builder.Append('\f');
						break;
					case 'n':
						builder.Append('\n');
						break;
					case 'r':
						builder.Append('\r');
						break;
					case 't':
						builder.Append('\t');
						break;
					case 'u':
						builder.Append((char)ReadHex4(__buffer));
						break;
					default:
						throw new ParseException("invalid escape in string", __buffer);
				}
			}
		}

		private static int ReadHex4(CharacterBufferReader __buffer)
		{
			int value = 0;

			for (int i = 0; i < 4; ++i)
			{
				int ch = __buffer.Read();
				int digit;

				if (ch >= '0' && ch <= '9')
				{
					digit = ch - '0';
				}
				else if (ch >= 'a' && ch <= 'f')
				{
					digit = ch - 'a' + 10;
				}
				else if (ch >= 'A' && ch <= 'F')
				{
					digit = ch - 'A' + 10;
				}
				else
				{
					throw new ParseException("invalid \\u escape in string", __buffer);
				}

				// Example: "00e9" gives the digits 0, 0, 14 and 9, and value = 14*16 + 9 = 233.
				value = value * 16 + digit;
			}

			return value;
		}

		private static object ReadNumber(CharacterBufferReader __buffer)
		{
			StringBuilder builder = new StringBuilder();
			bool isInteger = true;

			// Skips leading whitespace, since the loop below uses Peek, which does not.
			__buffer.PeekNonWhitespace();

			while (true)
			{
				int ch = __buffer.Peek();

				// Signs are collected at any position so that exponents like "1e-5" are read
				// whole; the TryParse calls below check the text.
				if (ch >= '0' && ch <= '9' || ch == '-' || ch == '+')
				{
					builder.Append((char)__buffer.Read());
				}
				else if (ch == '.' || ch == 'e' || ch == 'E')
				{
					isInteger = false;
					builder.Append((char)__buffer.Read());
				}
				else
				{
					break;
				}
			}

			string text = builder.ToString();

			// Example: "12" gives long 12, while "1.5" and "1e3" give doubles. An integer too
			// large for long, such as "99999999999999999999", fails here and is parsed as a
			// double.
			if (isInteger)
			{
				long integer;
				if (long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out integer))
				{
					return integer;
				}
			}

			double number;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				return number;
			}

			throw new ParseException("invalid number '" + text + "'", __buffer);
		}

		private static void ReadLiteral(CharacterBufferReader __buffer, string __literal)
		{
			__buffer.PeekNonWhitespace();

			for (int i = 0; i < __literal.Length; ++i)
			{
				// At the end of the text Read gives -1, which matches no character, so "tru"
				// fails.
				if (__buffer.Read() != __literal[i])
				{
					throw new ParseException("invalid literal, expected '" + __literal + "'", __buffer);
				}
			}
		}

		private class ParseException : Exception
		{
			/// <summary>
			/// position is the index of the next unread character, so errors found after a Read
			/// point just past the offending character.
			/// </summary>
			public ParseException(string __message, CharacterBufferReader __buffer)
				: base(__message + " at character " + __buffer.position)
			{
			}
		}

		#endregion
	}
}
