/*
 * Reads the clip attribute, default "auto". A value starting with "rect(" has that prefix removed
 * and the rest parsed into an SvgRect; any other value is reset to "auto".
 */
using ibex4.regularex;
using ibex4.svg.nodes;
using ibex4.utils.helpers;

namespace ibex4.svg.properties
{
	internal class ClipProperty : StringProperty
	{
		private SvgRect _rect;
		public ClipProperty(FSvgNode node)
			: base("clip", node, "auto", Inheritance.NON_INHERITED)
		{
			if (m_value != null && m_value.Length > 0)
			{
				setFromString(m_value);
			}
		}

		public bool getIsAuto()
		{
			return "auto".Equals(m_value);
		}
		public bool getIsRect()
		{
			return m_value != null && m_value.StartsWith("rect");
		}
		public SvgRect getRect()
		{
			return _rect;
		}
		private void setFromString(string attr)
		{

			if (attr == null)
			{
				return;
			}
			if ("auto".Equals(m_value))
			{
				return;
			}
			if (!attr.StartsWith("rect("))
			{
				m_value = "auto";
				return;

			}
			// For "rect(0 10 20 0)", SvgRect receives "0 10 20 0)", which keeps the closing
			// parenthesis.
			attr = StringHelper.removeLeading(attr, "rect(");
			_rect = new SvgRect(attr);

		}
	}
}
