/*
 * The stroke-linecap text, looked up with inheritance, default "butt".
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class StrokeLineCapProperty : StringProperty
	{
		public StrokeLineCapProperty(FSvgNode node)
			: base("stroke-linecap", node, "butt", true)
		{
		}
	}
}
