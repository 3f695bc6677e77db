/*
 * Splits a command line into whitespace-separated tokens, where a token opening with a double
 * quote runs to the next quote and may contain spaces. Handlers then read the tokens in order
 * through a cursor. For example, say "hi there" 3 gives say, hi there and 3. Reading past the last
 * token throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using ValneZo.JSON;
using System.Text;


public class CommandParameters
{
    int _current;
    List<string> _parameters;

    private CommandParameters(List<string> __parameters)
	{
        _parameters = __parameters;
	}

    public int Count
	{
		get
		{
            return _parameters.Count;
		}
	}

    public int Unread
    {
        get
        {
            return _parameters.Count - _current;
        }
    }

    /// <summary>
    /// Lets a handler read the tokens again from the start, including the command name at index 0.
    /// </summary>
    public void RewindReader()
    {
        _current = 0;
    }

    /// <summary>
    /// Invariant culture makes '.' the decimal separator whatever the device locale. The cursor
    /// advances before parsing, so a failed parse still consumes the token.
    /// </summary>
    public int ReadInt()
    {
        return int.Parse(_parameters[_current++], NumberStyles.Number, CultureInfo.InvariantCulture);
    }

    public float ReadFloat()
    {
        return float.Parse(_parameters[_current++], NumberStyles.Number, CultureInfo.InvariantCulture);
    }

    public string ReadString()
    {
        return _parameters[_current++];
    }

    public static CommandParameters CreateFromString(string __source)
    {
        var parameters = new List<string>();

        var buffer = new CharacterBufferReader(__source);

        int ch = 0;
        while ((ch = buffer.PeekNonWhitespace()) >= 0)
        {
            if (ch == '"')
            {
                parameters.Add(ReadString(buffer));
            }
            else
            {
                parameters.Add(ReadValue(buffer));
            }
        }

        var commandLine = new CommandParameters(parameters);
        return commandLine;
    }

    /// <summary>
    /// Reads up to the closing quote or the end of input. There is no escape sequence, so an
    /// unclosed quote takes the rest of the line.
    /// </summary>
    static string ReadString(CharacterBufferReader __buffer)
    {
        var builder = new StringBuilder();

        int ch = 0;
        __buffer.ReadNonWhitespace();

        while((ch = __buffer.Read()) >= 0)
        {
            if(ch == '"')
            {
                break;
            }

            builder.Append((char)ch);
        }

        return builder.ToString();
    }

    /// <summary>
    /// The token runs from the first non-whitespace character to the next whitespace, which is
    /// consumed. A quote inside it stays part of the token.
    /// </summary>
    static string ReadValue(CharacterBufferReader __buffer)
    {
        var builder = new StringBuilder();

        builder.Append((char)__buffer.ReadNonWhitespace());

        int ch = 0;
        while ((ch = __buffer.Read()) >= 0)
        {
            if (char.IsWhiteSpace((char)ch))
            {
                break;
            }
            builder.Append((char)ch);
        }

        return builder.ToString();
    }
}
