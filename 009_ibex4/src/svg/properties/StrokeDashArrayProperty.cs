/*
 * Reads stroke-dasharray with inheritance, default "none". getArray parses the value on its first
 * successful call and caches the array; a "none" or null value returns null and is not cached.
 */
using ibex4.svg.nodes;
using ibex4.utils.helpers;
using System;

namespace ibex4.svg.properties
{
	internal class StrokeDashArrayProperty : StringProperty
	{
		private float[] m_array;
		public StrokeDashArrayProperty(FSvgNode node)
			: base("stroke-dasharray", node, "none", true)
		{
		}
		public bool getIsNone()
		{
			return "none".Equals(m_value);
		}
		public float[] getArray()
		{
			if (m_array == null)
			{
				if (this.getIsNone())
				{
					return null;
				}
				if (m_value == null)
				{
					return null;
				}

				char[] seps = { ',', ' ' };
				string combined = "";
				// Drops a space that follows a comma, or a comma that follows a space, so each
				// mixed separator collapses to one character. For example, "5, 3 2" becomes "5,3
				// 2".
				for (int q = 0; q < m_value.Length; q++)
				{
					char c = m_value[q];
					if (combined.Length == 0)
					{
						combined += c;
					}
					else
					{
						if (combined[combined.Length - 1] == ' ' && c == ',')
						{
						}
						else if (combined[combined.Length - 1] == ',' && c == ' ')
						{
						}
						else
						{
							combined += c;
						}
					}
				}
				combined = combined.Trim();

				string[] vel = StringHelper.Split(combined, seps);
				if (vel == null || vel.Length == 0)
				{
					return null;
				}
				// An odd count is repeated to make it even, so [5,3,2] becomes [5,3,2,5,3,2].
				if (vel.Length % 2 == 1)
				{
					string[] vel2 = vel;
					vel = new string[vel.Length * 2];
					Array.Copy(vel2, vel, vel2.Length);
					Array.Copy(vel2, 0, vel, vel2.Length, vel2.Length);
				}
				float[] vel3 = new float[vel.Length];
				for (int i = 0; i < vel.Length; i++)
				{
					string val = vel[i];
					vel3[i] = SvgRect.parseToFloat(val);
				}
				m_array = vel3;
			}
			return m_array;
		}
	}
}
