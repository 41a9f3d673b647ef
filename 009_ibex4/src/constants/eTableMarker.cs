/*
 * Table marker kinds: none, or a row equivalent.
 */
namespace ibex4.constants
{
	enum eTableMarker
	{
		none,
		row_equivalent
	}
}
