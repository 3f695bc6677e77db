/*
 * Four directions ordered clockwise, Left, Up, Right, Down, numbered 0 to 3.
 */
namespace ValneZo
{
	public enum Direction
	{
		Left,
		Up,
		Right,
		Down
	}
}
