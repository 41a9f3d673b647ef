/*
 * The outer width, resolved by OuterProperty under the attribute name "width".
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class OuterWidthProperty : OuterProperty
	{
		public OuterWidthProperty(SvgNode node)
			: base(node, "width")
		{
		}
	}
}
