using ibex4.constants;
using System;
namespace ibex4.properties.shorthand
{
  /// <summary>
  /// Expands border-width into the four physical and four relative border width properties.
  /// </summary>
  internal class BorderWidthProperty : FourPartPropertyExpander
  {
    /// <summary>
    /// Arguments must stay in the order top, right, bottom, left, before, end, after, start.
    /// </summary>
    public BorderWidthProperty() : base(
    	PropertyName.BORDER_TOP_WIDTH,
	    PropertyName.BORDER_RIGHT_WIDTH,
	    PropertyName.BORDER_BOTTOM_WIDTH,
	    PropertyName.BORDER_LEFT_WIDTH,
	    PropertyName.BORDER_BEFORE_WIDTH,
	    PropertyName.BORDER_END_WIDTH,
	    PropertyName.BORDER_AFTER_WIDTH,
	    PropertyName.BORDER_START_WIDTH,
	    PrecisionLevels.BORDER_WIDTH)
	{}

	public override string getName(){ return getPropertyName(); }
    public new static String getPropertyName() {return "border-width";}
  }
}
