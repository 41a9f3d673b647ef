/*
 * Whether something spans all columns or none.
 */
namespace ibex4.constants
{
	enum ESpanType
	{
		all,
		none
	}
}
