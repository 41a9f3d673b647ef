/*
 * Expands CSS position into two properties. "static" and "relative" are copied into position.
 * "absolute" and "fixed" leave position as "static" and put the keyword into absolute-position
 * instead. All calls use the POSITION precision level.
 */
using ibex4.renderer;
using ibex4.logical;
using ibex4.constants;
using System;
using ibex4.logging;

namespace ibex4.properties.shorthand
{
  internal class PositionProperty : ShortHandPropertyExpander
  {
    public static new String getPropertyName() {return "position";}
	public override string getName() {return getPropertyName();}
	
	public override void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string s)
	{
		if ("static".Equals(s))
		{
			setAttributeIfNotAlreadySet(rc, container,Ids.POSITION,"static",PrecisionLevels.POSITION);
		}
		else if ("relative".Equals(s))
		{
			setAttributeIfNotAlreadySet(rc, container,Ids.POSITION,"relative",PrecisionLevels.POSITION);
		}
		else if ("absolute".Equals(s))
		{
			// Position itself stays "static" here, and the absolute choice is carried only by
			// absolute-position; "fixed" below follows the same pattern.
			setAttributeIfNotAlreadySet(rc, container,Ids.POSITION,"static",PrecisionLevels.POSITION);
			setAttributeIfNotAlreadySet(rc, container,Ids.ABSOLUTE_POSITION,"absolute",PrecisionLevels.POSITION);
		}
		else if ("fixed".Equals(s))
		{
			setAttributeIfNotAlreadySet(rc, container,Ids.POSITION,"static",PrecisionLevels.POSITION);
			setAttributeIfNotAlreadySet(rc, container,Ids.ABSOLUTE_POSITION,"fixed",PrecisionLevels.POSITION);
		}
		else
		{
	       	 // A value not matched above, null included, sets nothing and only logs.
	       	 Logger.getLogger().warning("Property 'absolute' is set to unrecognised value '" + s + "'");
		}
		
	}

  }
}
