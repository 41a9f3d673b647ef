/*
 * The direction attribute as text, with a default of "ltr".
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class DirectionProperty : StringProperty
	{
		public DirectionProperty(FSvgNode node)
			: base("direction", node, "ltr", Inheritance.INHERITED)
		{
		}
	}
}
