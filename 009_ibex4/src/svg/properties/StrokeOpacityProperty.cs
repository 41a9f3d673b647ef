/*
 * Reads stroke-opacity, or opacity when only that is set; the default is 1.
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class StrokeOpacityProperty : NumericProperty
	{
		public StrokeOpacityProperty(FSvgNode node)
			: base("stroke-opacity", "opacity", node, 1)
		{
		}
	}
}
