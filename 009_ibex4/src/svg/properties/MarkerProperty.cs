/*
 * Covers the marker-start, marker-mid and marker-end attributes, each looked up with inheritance
 * and defaulting to "none". getUrl parses the value again on every call.
 */
using ibex4.logging;
using ibex4.regularex;
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class MarkerProperty : StringProperty
	{
		protected MarkerProperty(string attr_name, FSvgNode node)
			: base(attr_name, node, "none", true)
		{

		}

		public string getUrl()
		{
			if (m_value == null)
			{
				return null;
			}
			if ("none".Equals(m_value))
			{
				return null;
			}
			string url = null;
			// For example, "url(#arrow)" returns "arrow". The result is null for "none" or a null
			// value, and also for any value that does not match the pattern, which is logged
			// first.
			RegexWrapper regex1 = new RegexWrapper("url\\(#(.+)\\)");
			if (regex1.getIsMatch(m_value))
			{
				url = regex1.execute(m_value).getMatchZeroGroupOne("");
			}
			if (url == null)
			{
				Logger.getLogger().warning("cannot parse marker url \"" + m_value + "\"");
			}
			return url;
		}
	}

	internal class MarkerEndProperty : MarkerProperty
	{
		public MarkerEndProperty(FSvgNode node)
			: base("marker-end", node)
		{
		}
	}

	internal class MarkerStartProperty : MarkerProperty
	{
		public MarkerStartProperty(FSvgNode node)
			: base("marker-start", node)
		{
		}
	}

	internal class MarkerMidProperty : MarkerProperty
	{
		public MarkerMidProperty(FSvgNode node)
			: base("marker-mid", node)
		{
		}
	}
}
