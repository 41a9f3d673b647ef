/*
 * Leader patterns: space, solid, dots, dashes, or a double line, with unknown as zero.
 */
namespace ibex4.constants
{
	enum eLeaderStyle
	{
		unknown, space, solid, dots,
		dashes, double_line
	}
}
