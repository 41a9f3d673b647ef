/*
 * The r radius, parsed by NumericProperty with a default of 0.
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class RProperty : NumericProperty
	{
		public RProperty(FSvgNode node)
			: base("r", node, 0)
		{
		}
	}
}
