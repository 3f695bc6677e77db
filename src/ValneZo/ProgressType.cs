/*
 * Four progress indicator styles: bar, spin, wheel and marker.
 */
namespace ValneZo
{
	public enum ProgressType
	{
		Bar,
		Spin,
		Wheel,
		Marker
	}
}
