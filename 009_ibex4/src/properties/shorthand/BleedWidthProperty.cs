using System;
using ibex4.constants;

namespace ibex4.properties.shorthand
{
  internal class BleedWidthProperty : FourPartPropertyExpander
  {
    public BleedWidthProperty() : base(
    	PropertyName.IBEX_BLEED_TOP_WIDTH,
	    PropertyName.IBEX_BLEED_RIGHT_WIDTH,
	    PropertyName.IBEX_BLEED_BOTTOM_WIDTH,
	    PropertyName.IBEX_BLEED_LEFT_WIDTH,
	    PropertyName.IBEX_BLEED_TOP_WIDTH,
	    PropertyName.IBEX_BLEED_RIGHT_WIDTH,
	    PropertyName.IBEX_BLEED_BOTTOM_WIDTH,
	    PropertyName.IBEX_BLEED_LEFT_WIDTH,
	    PrecisionLevels.BLEED_WIDTH)
	{}

    public override string getName(){ return getPropertyName(); }
    public new static String getPropertyName() {return "ibex:bleed-width";}
  }
}
