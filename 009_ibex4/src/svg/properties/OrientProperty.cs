/*
 * Reads the orient attribute with a default of "auto". getIsAuto tests for that keyword, and
 * getAngle parses the stored text as a number.
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class OrientProperty : StringProperty
	{
		public OrientProperty(FSvgNode node)
			: base("orient", node, "auto", false)
		{
		}
		public bool getIsAuto()
		{
			return "auto".Equals(m_value);
		}
		public float getAngle()
		{
			return SvgRect.parseToFloat(m_value);
		}
	}
}
