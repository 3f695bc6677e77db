/*
 * A sizable, pivoted element that can stretch, clear its stretch and turn stretching on or off.
 */
namespace ValneZo
{
	public interface IStretchable : IPivot, ISizable
	{
		void Stretch();

		void ClearStretch();
        
		bool isStretchEnabled { get; set; }
	}
}
