/*
 * Vertical alignment numbered from Bottom 0 through Center 1 to Top 2.
 */
namespace ValneZo
{
	public enum VerticalAlignment
	{
		Bottom,
		Center,
		Top
	}
}
