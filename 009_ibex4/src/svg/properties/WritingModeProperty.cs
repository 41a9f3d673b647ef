/*
 * The writing-mode text, looked up with inheritance, default "lr-tb". getIsAuto is true only for
 * "auto".
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class WritingModeProperty : StringProperty
	{
		public WritingModeProperty(FSvgNode node)
			: base("writing-mode", node, "lr-tb", true)
		{
		}
		public bool getIsAuto()
		{
			return "auto".Equals(m_value);
		}
	}
}
