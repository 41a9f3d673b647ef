/*
 * Expands border-break by copying its whole value unchanged to the start, end, before and after
 * break properties, all at the BORDER precision level.
 */
using System;
using ibex4.logical;
using ibex4.constants;
using ibex4.renderer;
using ibex4.logging;

namespace ibex4.properties.shorthand
{
  internal class BorderBreakProperty : ShortHandPropertyExpander
  {
	public override string getName() {return getPropertyName();}
	public new static String getPropertyName() {return "border-break";}

	/// <summary>
	/// Nothing is split or checked: a value such as "a b" reaches all four properties as "a b".
	/// Each side gets its own call, so how one side is handled does not depend on the others. A
	/// null or empty value is passed on as it is.
	/// </summary>
	public override void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string value)
	{
		setAttributeIfNotAlreadySet(rc, container, 
		                            Ids.BORDER_START_BREAK, 
		                            value, 
		                            PrecisionLevels.BORDER);
		setAttributeIfNotAlreadySet(rc, container, 
		                            Ids.BORDER_END_BREAK, 
		                            value, 
		                            PrecisionLevels.BORDER);
		setAttributeIfNotAlreadySet(rc, container, 
		                            Ids.BORDER_BEFORE_BREAK, 
		                            value, 
		                            PrecisionLevels.BORDER);
		setAttributeIfNotAlreadySet(rc, container, 
		                            Ids.BORDER_AFTER_BREAK, 
		                            value, 
		                            PrecisionLevels.BORDER);
	}

  }
}
