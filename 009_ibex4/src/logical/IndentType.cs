/*
 * Which indent is meant: start or end.
 */
namespace ibex4.logical
{
	enum IndentType
	{
		Start,
		End
	}
}
