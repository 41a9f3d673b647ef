/*
 * Parser states: before an operand, after one, or error.
 */
using System.Runtime.CompilerServices;
[assembly: InternalsVisibleTo("IbexLibTests2")]

namespace ibex4.parser2
{
	enum eStates { pre_operand, post_operand, error }
}
