/*
 * Reads the clip-path attribute (default "none") and pulls the element id out of a url(#id)
 * reference.
 */
using ibex4.logging;
using ibex4.regularex;
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class ClipPathProperty : StringProperty
	{
		private string _url;

		public ClipPathProperty(FSvgNode node)
			: base("clip-path", node, "none", "", false)
		{
			setFromString();
		}

		public bool getIsAuto()
		{
			return "auto".Equals(m_value);
		}

		public bool getIsUri()
		{
			return _url != null;
		}

		public string getUri()
		{
			return _url;
		}

		private void setFromString()
		{

			if (m_value == null)
			{
				return;
			}
			if ("none".Equals(m_value))
			{
				return;
			}

			// For example, "url(#clip1)" yields _url "clip1", and getIsUri then returns true. A
			// value that does not match is logged and replaced by "none".
			RegexWrapper regex1 = new RegexWrapper("url\\(#(.+)\\)");

			if (regex1.getIsMatch(m_value))
			{
				RegexResult result1 = regex1.execute(m_value);
				_url = result1.getMatchZeroGroupOne("");
			}

			if (_url == null)
			{
				Logger.getLogger().warning("cannot parse clip-path \"" + m_value + "\"");
				m_value = "none";
			}
		}
	}
}
