/*
 * Turns SVG attribute text into numbers. NumericProperty picks an attribute name, looks it up
 * through inherited attributes, and strips a unit suffix into a multiplier. It then keeps only the
 * first value of a list and parses it with NZFormat. SvgProperty supplies zero results for
 * subclasses that do not override them.
 */
using ibex4.collections;
using ibex4.svg.nodes;
using ibex4.utils;
using ibex4.utils.helpers;

namespace ibex4.svg.properties
{
	internal abstract class SvgProperty
	{
		public virtual float getFloat()
		{
			return 0;
		}
		public virtual int getInt()
		{
			return 0;
		}
		protected SvgProperty()
		{
		}
	}

	/// <summary>
	/// A mutable pair that the unit parser rewrites in place; the multiplier starts at 1.
	/// </summary>
	internal class StringMultiplierPair
	{
		public string str;
		public float multiplier;

		public StringMultiplierPair(string astring)
		{
			str = astring;
			multiplier = 1.0f;
		}
	}
	internal class NumericProperty : SvgProperty
	{
		/// <summary>
		/// The parsed value, already scaled by the unit multiplier. _specified keeps the raw text
		/// from before the unit was stripped.
		/// </summary>
		protected float _value;
		protected string _specified;

		protected NumericProperty()
		{
		}

		public NumericProperty(string name, FSvgNode node, float defa)
		{
			set(name, null, node, defa);
		}

		public NumericProperty(string primary_name, string secondary_name, FSvgNode node, float defa)
		{
			set(primary_name, secondary_name, node, defa);
		}

		public string getSpecified()
		{
			return _specified;
		}

		public void setFloat(float val)
		{
			_value = val;
		}

		/// <summary>
		/// Tests the suffixes in the order in, cm, pt, pc, mm, px. On a match it strips the suffix
		/// and sets the multiplier to that unit's MPS factor, times MPS_TO_PX when pixels are
		/// requested. For example, "2in" becomes "2" with INCHES_TO_MPS. It returns false and
		/// leaves the pair unchanged when no suffix matches.
		/// </summary>
		public static bool getMultiplerFromUnitsAndRemove(StringMultiplierPair pair, bool return_pixels)
		{
			if (pair == null || pair.str == null)
			{
				return false;
			}
			if (pair.str.EndsWith("in"))
			{
				pair.str = StringHelper.removeLast(pair.str, "in");
				pair.multiplier = ConverterUtil.INCHES_TO_MPS;
				if (return_pixels)
				{
					pair.multiplier = pair.multiplier * ConverterUtil.MPS_TO_PX;
				}
				return true;
			}
			if (pair.str.EndsWith("cm"))
			{
				pair.str = StringHelper.removeLast(pair.str, "cm");
				pair.multiplier = ConverterUtil.CM_TO_MPS;

				if (return_pixels)
				{
					pair.multiplier = pair.multiplier * ConverterUtil.MPS_TO_PX;
				}
				return true;
			}
			if (pair.str.EndsWith("pt"))
			{
				pair.str = StringHelper.removeLast(pair.str, "pt");
				pair.multiplier = ConverterUtil.PTS_TO_MPS;
				if (return_pixels)
				{
					pair.multiplier = pair.multiplier * ConverterUtil.MPS_TO_PX;
				}
				return true;
			}
			if (pair.str.EndsWith("pc"))
			{
				pair.str = StringHelper.removeLast(pair.str, "pc");
				pair.multiplier = ConverterUtil.PC_TO_MPS;
				if (return_pixels)
				{
					pair.multiplier = pair.multiplier * ConverterUtil.MPS_TO_PX;
				}
				return true;
			}
			if (pair.str.EndsWith("mm"))
			{
				pair.str = StringHelper.removeLast(pair.str, "mm");
				pair.multiplier = ConverterUtil.MM_TO_MPS;
				if (return_pixels)
				{
					pair.multiplier = pair.multiplier * ConverterUtil.MPS_TO_PX;
				}
				return true;
			}
			if (pair.str.EndsWith("px"))
			{
				pair.str = StringHelper.removeLast(pair.str, "px");
				pair.multiplier = ConverterUtil.PX_TO_MPS;
				if (return_pixels)
				{
					pair.multiplier = pair.multiplier * ConverterUtil.MPS_TO_PX;
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only one bound can apply per call: a value below min is raised to min, otherwise a value
		/// above max is lowered to max.
		/// </summary>
		public void clamp(float min, float max)
		{
			if (_value < min)
			{
				_value = min;
			}
			else if (_value > max)
			{
				_value = max;
			}
		}

		/// <summary>
		/// Trims the text and cuts it at the first space, or at the first comma when there is no
		/// space. For example, "10 20" gives "10" and "5,6" gives "5".
		/// </summary>
		private string getFirstNumberOfMany(string val)
		{
			if (val == null)
			{
				return val;
			}

			val = val.Trim();
			int idx1 = val.IndexOf(' ');
			int idx2 = val.IndexOf(',');
			if (idx1 < 0 && idx2 < 0)
			{
				return val;
			}

			int idx = idx1;
			if (idx1 < 0)
			{
				idx = idx2;
			}
			val = StringHelper.sub(val, 0, idx);
			return val;
		}

		/// <summary>
		/// The secondary name is used only when the node's own attributes lack the primary name but
		/// contain the secondary one. For example, a node with only opacity="0.5" gives
		/// FillOpacityProperty the value 0.5.
		/// </summary>
		private void set(string primary_name, string secondary_name, FSvgNode node, float default_value)
		{
			_value = default_value;
			ExtendedMap<string, string> attrs = node.getAttributes();
			string name = primary_name;

			if (attrs != null)
			{
				if (!attrs.ContainsKey(primary_name))
				{
					if (secondary_name != null)
					{
						if (attrs.ContainsKey(secondary_name))
						{
							name = secondary_name;
						}
					}
				}
			}


			// The default is passed as text, so a value taken from the fallback goes through the
			// same parse.
			string val2 = SvgRect.parseToString(default_value);
			string val = node.getStringInherited(name, val2);


			float multiplier = 1;
			if (val != null)
			{
				_specified = val;
				StringMultiplierPair pair = new StringMultiplierPair(val);
				if (getMultiplerFromUnitsAndRemove(pair, true))
				{
					val = pair.str;
					multiplier = pair.multiplier;
				}
				else if (val.EndsWith("%"))
				{
					val = StringHelper.removeLast(val, "%");
					multiplier = 1;
				}
				else
				{
					multiplier = 1;
				}
				val = getFirstNumberOfMany(val);
			}

			try
			{
				// A percentage only loses its sign, so "50%" gives 50. A parse exception leaves
				// the default set at the start of this method.
				_value = (System.Convert.ToSingle(val, ByteHelper.NZFormat)) * multiplier;
			}
			catch (System.Exception)
			{
			}

		}

		public override float getFloat()
		{
			return _value;
		}

		/// <summary>
		/// The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
		/// </summary>
		public override int getInt()
		{
			return (int)_value;
		}
	}
}
