/*
 * The font-family attribute as text, with a default of "helvetica".
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class FontFamilyProperty : StringProperty
	{
		public FontFamilyProperty(FSvgNode node)
			: base("font-family", node, "helvetica", Inheritance.INHERITED)
		{
		}
	}
}
