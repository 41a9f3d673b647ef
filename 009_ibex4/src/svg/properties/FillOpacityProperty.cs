/*
 * Reads fill-opacity, or opacity when only that is set; the default is 1.
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class FillOpacityProperty : NumericProperty
	{
		public FillOpacityProperty(FSvgNode node)
			: base(Svg.FillOpacity, Svg.Opacity, node, 1)
		{

		}
	}
}
