/*
 * The text-decoration attribute as text, with an empty default.
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class TextDecorationProperty : StringProperty
	{
		public TextDecorationProperty(FSvgNode node)
			: base("text-decoration", node, "", Inheritance.INHERITED)
		{
		}
	}
}
