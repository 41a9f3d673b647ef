using System;
using ibex4.constants;

namespace ibex4.properties.shorthand
{
  internal class TrimWidthProperty : FourPartPropertyExpander
  {
    public TrimWidthProperty() : base(
    	Ids.IBEX_TRIM_TOP_WIDTH,
	    Ids.IBEX_TRIM_RIGHT_WIDTH,
	    Ids.IBEX_TRIM_BOTTOM_WIDTH,
	    Ids.IBEX_TRIM_LEFT_WIDTH,
	    Ids.IBEX_TRIM_TOP_WIDTH,
	    Ids.IBEX_TRIM_RIGHT_WIDTH,
	    Ids.IBEX_TRIM_BOTTOM_WIDTH,
	    Ids.IBEX_TRIM_LEFT_WIDTH,
	    PrecisionLevels.TRIM_WIDTH)
	{}

    public override string getName(){ return getPropertyName();	}
    public new static String getPropertyName() {return "ibex:trim-width";}
  }
}
