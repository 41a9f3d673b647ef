/*
 * The stroke-linejoin text, looked up with inheritance, default "miter".
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class StrokeLineJoinProperty : StringProperty
	{
		public StrokeLineJoinProperty(FSvgNode node)
			: base("stroke-linejoin", node, "miter", true)
		{
		}
	}
}
