/*
 * Expands padding into the four physical paddings, each paired with its relative counterpart
 * (top/before, right/end, bottom/after, left/start), at PADDING precision.
 */
using ibex4.constants;
using System;
namespace ibex4.properties.shorthand
  {
  internal class PaddingProperty : FourPartPropertyExpander
  {
    public PaddingProperty() : base(
    	Ids.PADDING_TOP,
	    Ids.PADDING_RIGHT,
	    Ids.PADDING_BOTTOM,
	    Ids.PADDING_LEFT,
	    Ids.PADDING_BEFORE,
	    Ids.PADDING_END,
	    Ids.PADDING_AFTER,
	    Ids.PADDING_START,
	    PrecisionLevels.PADDING
	    )
	{}

    public override string getName(){ return getPropertyName();	}

   	public new static String getPropertyName() {return "padding";}
  }
}
