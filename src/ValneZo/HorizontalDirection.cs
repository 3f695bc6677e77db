/*
 * Horizontal directions ordered Right, Center, Left, so Right is 0.
 */
namespace ValneZo
{
	public enum HorizontalDirection
	{
		Right,
		Center,
		Left
	}
}
