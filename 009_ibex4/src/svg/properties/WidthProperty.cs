/*
 * The width attribute, parsed by NumericProperty with a default of 0.
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class WidthProperty : NumericProperty
	{
		public WidthProperty(FSvgNode node)
			: base("width", node, 0)
		{

		}
	}
}
