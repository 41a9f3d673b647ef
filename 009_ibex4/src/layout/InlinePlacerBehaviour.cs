/*
 * Behaviour that inherits all of its rules from PlacerBehaviour unchanged.
 */
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.utils;

namespace ibex4.layout
{
	internal class InlinePlacerBehaviour : PlacerBehaviour
	{

	}
}
