/*
 * Resolves an SVG node's outer width or height from the node's own attributes only, with no
 * inheritance. A missing attribute gives 0. A recognised unit is scaled to MPS without any pixel
 * factor. A percentage is resolved against a property of the containing FO, falling back to a
 * settings default. A bare number is multiplied by 750.
 */
using System;
using ibex4.collections;
using ibex4.logical;
using ibex4.properties;
using ibex4.svg.nodes;
using ibex4.utils.helpers;

namespace ibex4.svg.properties
{
	internal abstract class OuterProperty : NumericProperty
	{
		public OuterProperty(SvgNode node, string name)
		{
			ExtendedMap<string, string> attrs = node.getAttributes();

			if (attrs == null)
			{
				_value = 0;
				return;
			}
			if (!attrs.ContainsKey(name))
			{
				_value = 0;
				return;
			}
			string val = attrs[name];
			float multiplier = 1;
			if (val != null)
			{
				StringMultiplierPair pair = new StringMultiplierPair(val);
				if (getMultiplerFromUnitsAndRemove(pair, false))
				{
					val = pair.str;
					multiplier = pair.multiplier;
				}
				else
				{
					if (val.EndsWith("%"))
					{
						if ("width".Equals(name))
						{
							// The fallback is the settings value in points times 1000, so a
							// setting of 200 gives 200000.
							_value = lookForDimensionsOnContainingFOElement(node, name, val, (node.getInfo().rc.Settings.SVGDefaultWidthPoints * 1000));
						}
						else
						{
							_value = lookForDimensionsOnContainingFOElement(node, name, val, (node.getInfo().rc.Settings.SVGDefaultHeightPoints * 1000));
						}
						return;
					}
					else
					{
						// A bare "100" gives 100 × 1000 × 0.75, which is 75000.
						multiplier = 1000 * 0.75f;
					}

				}
			}
			// A parse exception leaves _value at its initial 0.
			try
			{
				_value = System.Convert.ToSingle(val, ByteHelper.NZFormat) * multiplier;
			}
			catch (System.Exception)
			{
			}
		}

		private float lookForDimensionsOnContainingFOElement(SvgNode node, string attribute_name, string specified, float adefault)
		{
			if ("width".Equals(attribute_name))
			{
				// Width and height each pass a primary and a fallback property id. Only the
				// primary's value is ever read; the fallback id only lets the lookup go ahead when
				// it is the one set.
				return lookForDimensionsOnContainingFOElement(node, specified, adefault, 100, 101);
			}
			else if ("height".Equals(attribute_name))
			{
				return lookForDimensionsOnContainingFOElement(node, specified, adefault, 99, 98);
			}
			else
			{
				return adefault;
			}
		}
		private float lookForDimensionsOnContainingFOElement(SvgNode node, string specified, float adefault, int property_id, int fallback_property_id)
		{

			ObjectWithAttributes containing_fo = node.getInfo().containing_fo;
			if (containing_fo == null)
			{
				return adefault;
			}
			if (specified == null)
			{
				return adefault;
			}
			if (!specified.EndsWith("%"))
			{
				return adefault;
			}
			try
			{
				// The lookup goes ahead if either id is set directly on the containing FO;
				// otherwise the default is used.
				if (!containing_fo.GetHasPropertyNotInherited(property_id) && !containing_fo.GetHasPropertyNotInherited(fallback_property_id))
				{
					return adefault;
				}
				Property width = containing_fo.get(property_id);
				if (width.getIsAuto(containing_fo))
				{
					return adefault;
				}
				if (width.getIsAScalingConstant())
				{
					return adefault;
				}

				string specified_width = containing_fo.get(property_id).getSpecifiedWithUnits();
				if ("auto".Equals(specified_width))
				{
					return adefault;
				}
				// For example, "50%" against a containing value of 400000 gives 0.5 × 400000,
				// which is 200000.
				float max_value = containing_fo.get(property_id).getMps(containing_fo);

				specified = StringHelper.removeTrailing(specified, "%");
				float percentage = SvgRect.parseToFloat(specified);
				// A percentage of zero or below falls back to the default, as does any exception
				// raised during the lookup.
				if (percentage <= 0)
				{
					return adefault;
				}
				percentage = percentage / 100.0f;
				return percentage * max_value;
			}
			catch (Exception)
			{
				return adefault;
			}
		}
	}
}
