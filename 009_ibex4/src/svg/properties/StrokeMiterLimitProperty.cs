/*
 * The stroke-miterlimit value, parsed by NumericProperty with a default of 4.
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class StrokeMiterLimitProperty : NumericProperty
	{
		public StrokeMiterLimitProperty(FSvgNode node)
			: base("stroke-miterlimit", node, 4f)
		{
		}
	}
}
