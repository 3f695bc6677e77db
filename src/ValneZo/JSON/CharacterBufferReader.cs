namespace ValneZo.JSON
{
	/// <summary>
	/// Forward-only character reader over a string. Every read returns the character as an int,
	/// or -1 at the end of the text.
	/// </summary>
	public class CharacterBufferReader
	{
		private readonly string _buffer;
		private int _position;

		public CharacterBufferReader(string __buffer)
		{
			_buffer = __buffer;
			_position = 0;
		}

		/// <summary>
		/// Index of the next character to be read.
		/// </summary>
		public int position
		{
			get
			{
				return _position;
			}
		}

		/// <summary>
		/// Returns the next character without consuming it.
		/// </summary>
		public int Peek()
		{
			if (_position >= _buffer.Length)
			{
				return -1;
			}

			return _buffer[_position];
		}

		/// <summary>
		/// Consumes and returns the next character.
		/// </summary>
		public int Read()
		{
			if (_position >= _buffer.Length)
			{
				return -1;
			}

			return _buffer[_position++];
		}

		/// <summary>
		/// Skips whitespace and returns the next character without consuming it.
		/// </summary>
		public int PeekNonWhitespace()
		{
			SkipWhitespace();

			return Peek();
		}

		/// <summary>
		/// Skips whitespace and consumes the next character.
		/// </summary>
		public int ReadNonWhitespace()
		{
			SkipWhitespace();

			return Read();
		}

		private void SkipWhitespace()
		{
			while (_position < _buffer.Length && char.IsWhiteSpace(_buffer[_position]))
			{
				++_position;
			}
		}
	}
}
