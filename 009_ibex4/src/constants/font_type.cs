/*
 * How a font is supplied: builtin, truetype, type1, truetype from memory, or a callback Type 1 or
 * TrueType font.
 */
namespace ibex4.constants
{
	internal enum font_type
	{
		undefined,
		builtin,
		truetype,
		type1,
		truetype_from_memory,
		callback_type1,
		callback_truetype
	}
}
