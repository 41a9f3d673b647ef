/*
 * The cy coordinate, parsed by NumericProperty with a default of 0.
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class CYProperty : NumericProperty
	{
		public CYProperty(FSvgNode node)
			: base("cy", node, 0)
		{
		}
	}
}
