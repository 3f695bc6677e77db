/*
 * Horizontal alignment numbered from Left 0 through Center 1 to Right 2.
 */
namespace ValneZo
{
	public enum HorizontalAlignment
	{
		Left,
		Center,
		Right
	}
}
