using ibex4.constants;
using System;
namespace ibex4.properties.shorthand
  {
  internal class PaddingProperty : FourPartPropertyExpander
  {
    /// <summary>
    /// Arguments follow the base order: four physical padding sides, then before, end, after,
    /// start.
    /// </summary>
    public PaddingProperty() : base(
    	PropertyName.PADDING_TOP,
	    PropertyName.PADDING_RIGHT,
	    PropertyName.PADDING_BOTTOM,
	    PropertyName.PADDING_LEFT,
	    PropertyName.PADDING_BEFORE,
	    PropertyName.PADDING_END,
	    PropertyName.PADDING_AFTER,
	    PropertyName.PADDING_START,
	    PrecisionLevels.PADDING
	    )
	{}

    public override string getName(){ return getPropertyName();	}

   	public new static String getPropertyName() {return "padding";}
  }
}
