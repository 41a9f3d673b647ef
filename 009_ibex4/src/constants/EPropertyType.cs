/*
 * Kinds of parsed property value: integers, strings, expressions, numbers, percentages, lengths in
 * each unit, conditional and compound lengths, and colors.
 */
namespace ibex4.constants
{
	internal enum EPropertyType
	{
		unknown, keep, integer, uri, strng, Expression, number,
		percentage, list_of_properties, length_in, length_pc,
		length_px, length_cm, length_em, length_pt, length_mps,
		length_mm, length_conditional, length_percentage_conditional,
		border_width_length_conditional, border_separation_compound,
		color
	}
}
