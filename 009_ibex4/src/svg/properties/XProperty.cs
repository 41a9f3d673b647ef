/*
 * The x coordinate, parsed by NumericProperty with a default of 0.
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class XProperty : NumericProperty
	{
		public XProperty(FSvgNode node)
			: base("x", node, 0)
		{
		}
	}
}
