/*
 * The outer height, resolved by OuterProperty under the attribute name "height".
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class OuterHeightProperty : OuterProperty
	{
		public OuterHeightProperty(SvgNode node)
			: base(node, "height")
		{
		}
	}
}
