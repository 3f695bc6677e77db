/*
 * Up is 0 and Down is set to 2, so no member has the value 1.
 */
namespace ValneZo
{
	public enum VerticalDirection
	{
		Up,
		Down = 2
	}
}
