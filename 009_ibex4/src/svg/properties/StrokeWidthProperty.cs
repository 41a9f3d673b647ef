/*
 * The stroke-width value, parsed by NumericProperty with a default of 1.
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class StrokeWidthProperty : NumericProperty
	{
		public StrokeWidthProperty(FSvgNode node)
			: base("stroke-width", node, 1)
		{
		}
	}
}
