/*
 * The font-style attribute as text, with a default of "normal".
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class FontStyleProperty : StringProperty
	{
		public FontStyleProperty(FSvgNode node)
			: base("font-style", node, "normal", Inheritance.INHERITED)
		{
		}
	}
}
