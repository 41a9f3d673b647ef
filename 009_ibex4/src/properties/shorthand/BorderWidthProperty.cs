/*
 * Expands border-width into four physical border widths, each paired with its relative counterpart
 * (top/before, right/end, bottom/after, left/start), at BORDER_WIDTH precision.
 */
using ibex4.constants;
using System;
namespace ibex4.properties.shorthand
{
  internal class BorderWidthProperty : FourPartPropertyExpander
  {
    public BorderWidthProperty() : base(
    	Ids.BORDER_TOP_WIDTH,
	    Ids.BORDER_RIGHT_WIDTH,
	    Ids.BORDER_BOTTOM_WIDTH,
	    Ids.BORDER_LEFT_WIDTH,
	    Ids.BORDER_BEFORE_WIDTH,
	    Ids.BORDER_END_WIDTH,
	    Ids.BORDER_AFTER_WIDTH,
	    Ids.BORDER_START_WIDTH,
	    PrecisionLevels.BORDER_WIDTH)
	{}

	public override string getName(){ return getPropertyName(); }
    public new static String getPropertyName() {return "border-width";}
  }
}
