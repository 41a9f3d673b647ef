/*
 * What a percentage is resolved against, such as a width, height, font size, progression dimension
 * or line height.
 */
namespace ibex4.constants
{
	enum ePercentRefersTo
	{
		width,
		height,
		font_size,
		inline_progression_dimension,
		block_progression_dimension,
		content,
		nonrotatable_width,
		nonrotatable_height,
		line_height
	}
}
