/*
 * Outcomes a formatting step can report, such as overflow, a page or column break, or no content.
 */
namespace ibex4.constants
{
	internal enum EOldFormatResult
	{
		undefined,
		overflow,
		page_break,
		page_break_even,
		page_break_odd,
		column_break,
		no_content
	}
}
