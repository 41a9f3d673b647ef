/*
 * Cases a line can be in: first, last, only, normal, or initially forcing left alignment.
 */
namespace ibex4.renderer
{
	enum ESituation
	{
		InitiallyForceLeftAlignment,
		Normal,
		Last,
		Only,
		First
	}
}
