/*
 * The height attribute, parsed by NumericProperty with a default of 0.
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class HeightProperty : NumericProperty
	{
		public HeightProperty(FSvgNode node)
			: base("height", node, 0)
		{
		}
	}
}
