/*
 * Numbers formatting rules one to three, with unknown as the zero default.
 */
namespace ibex4.constants
{
	enum FormattingRule
	{
		unknown, one, two, three
	}
}
