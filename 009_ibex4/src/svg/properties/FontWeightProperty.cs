/*
 * The font-weight attribute as text, with a default of "normal".
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class FontWeightProperty : StringProperty
	{
		public FontWeightProperty(FSvgNode node)
			: base("font-weight", node, "normal", Inheritance.INHERITED)
		{
		}
	}
}
