/*
 * The z-index value, parsed by NumericProperty with a default of 0.
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class ZIndexProperty : NumericProperty
	{
		public ZIndexProperty(FSvgNode node)
			: base("z-index", node, 0)
		{
		}
	}
}
