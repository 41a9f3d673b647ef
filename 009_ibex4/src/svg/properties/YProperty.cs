/*
 * The y coordinate, parsed by NumericProperty with a default of 0.
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class YProperty : NumericProperty
	{
		public YProperty(FSvgNode node)
			: base("y", node, 0)
		{
		}
	}
}
