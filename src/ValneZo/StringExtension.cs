namespace ValneZo
{
	public static class StringExtension
	{
		/// <summary>
		/// Cuts the text to at most length characters.
		/// </summary>
		public static string Clamp( this string value, int length )
		{
			if( value.Length <= length )
			{
				return value;
			}

			return value.Substring( 0, length );
		}
	}
}
