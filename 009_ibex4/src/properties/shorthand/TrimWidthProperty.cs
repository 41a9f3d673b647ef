using System;
using ibex4.constants;

namespace ibex4.properties.shorthand
{
  internal class TrimWidthProperty : FourPartPropertyExpander
  {
    public TrimWidthProperty() : base(
    	PropertyName.IBEX_TRIM_TOP_WIDTH,
	    PropertyName.IBEX_TRIM_RIGHT_WIDTH,
	    PropertyName.IBEX_TRIM_BOTTOM_WIDTH,
	    PropertyName.IBEX_TRIM_LEFT_WIDTH,
	    PropertyName.IBEX_TRIM_TOP_WIDTH,
	    PropertyName.IBEX_TRIM_RIGHT_WIDTH,
	    PropertyName.IBEX_TRIM_BOTTOM_WIDTH,
	    PropertyName.IBEX_TRIM_LEFT_WIDTH,
	    PrecisionLevels.TRIM_WIDTH)
	{}

    public override string getName(){ return getPropertyName();	}
    public new static String getPropertyName() {return "ibex:trim-width";}
  }
}
