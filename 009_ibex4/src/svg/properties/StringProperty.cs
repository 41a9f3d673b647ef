/*
 * Stores an attribute's text, read from the node itself or with inheritance. The five-argument
 * form also rewrites pt and pc values as bare numbers scaled by 1.25 and 15, then appends
 * append_if_missing. For example, "8pt" becomes "10" and then "10pt"; "2pc" becomes "30" and then
 * "30pt".
 */
using System;
using ibex4.svg.nodes;
using ibex4.utils.helpers;

namespace ibex4.svg.properties
{
	internal class StringProperty
	{
		protected string m_value;
		protected StringProperty(string attr_name, FSvgNode node, string default_value, string append_if_missing, bool inherited)
		{
			string val = null;
			if (inherited)
			{
				val = node.getStringInherited(attr_name, default_value);
			}
			else
			{
				val = node.getString(attr_name, default_value);
			}

			m_value = val;

			if (m_value != null)
			{
				// The length check skips values of two characters or fewer, such as a bare "pt".
				// When parsing fails, the catch leaves the value as it was read.
				if (m_value.Length > 2)
				{

					if (m_value.EndsWith("pt"))
					{
						string single_point = StringHelper.removeTrailing(m_value, "pt");
						float pt = 0;
						try
						{
							pt = SvgRect.parseToFloat(single_point);
							pt *= 1.25f;
							m_value = SvgRect.parseToString(pt);
						}
						catch (Exception)
						{

						}
					}

					if (m_value.EndsWith("pc"))
					{
						string single_pica = StringHelper.removeTrailing(m_value, "pc");
						float pc = 0;
						try
						{
							pc = SvgRect.parseToFloat(single_pica);
							pc *= 15f;
							m_value = SvgRect.parseToString(pc);
						}
						catch (Exception)
						{

						}

					}
				}
			}

			// With "pt", the suffix is added only after a trailing digit, so a keyword is left
			// unchanged. An empty suffix always matches EndsWith, so nothing is appended.
			if (m_value != null && (!m_value.EndsWith(append_if_missing)))
			{
				if ("pt".Equals(append_if_missing))
				{
					if (CharHelper.IsDigit(m_value[m_value.Length - 1]))
					{
						m_value += append_if_missing;
					}
				}
				else
				{
					m_value += append_if_missing;
				}
			}
		}

		protected StringProperty(string attr_name, FSvgNode node, string default_value, bool inherited)
		{
			string val = null;
			if (inherited)
			{
				val = node.getStringInherited(attr_name, default_value);
			}
			else
			{
				val = node.getString(attr_name, default_value);
			}

			m_value = val;

		}

		public virtual string getString()
		{
			return m_value;
		}
	}
}
