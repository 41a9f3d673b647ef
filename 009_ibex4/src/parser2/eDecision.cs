/*
 * Parser actions on a token: push, operate, discard, oops or oops_associativity, with undefined as
 * zero.
 */
namespace ibex4.parser2
{
	enum eDecision {
		undefined,
		push,
		operate,
		oops,
		oops_associativity,
		discard
	}
}
