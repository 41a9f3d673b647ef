/*
 * The cx coordinate, parsed by NumericProperty with a default of 0.
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class CXProperty : NumericProperty
	{
		public CXProperty(FSvgNode node)
			: base("cx", node, 0)
		{
		}
	}
}
