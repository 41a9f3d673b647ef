/*
 * A three-valued flag whose zero default is not_yet_evaluated, followed by tru and flse.
 */
namespace ibex4.constants
{
	enum TriState { not_yet_evaluated, tru, flse }
}
