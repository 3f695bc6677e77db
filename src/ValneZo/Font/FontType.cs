/*
 * Font kinds with alpha-only or full-color glyphs; AlphaOnly is the zero default.
 */
namespace ValneZo.Font
{
	public enum FontType
	{
		AlphaOnly,
		FullColor
	}
}
