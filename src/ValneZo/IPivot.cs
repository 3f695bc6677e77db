/*
 * A pivot given as a horizontal and a vertical alignment.
 */
namespace ValneZo
{
	public interface IPivot
	{
		HorizontalAlignment	horizontalAlignment { get; set; }
		
		VerticalAlignment	verticalAlignment { get; set; }
	}
}
