using ibex4.renderer;
using ibex4.logical;
using ibex4.constants;
using System;

namespace ibex4.properties.shorthand
{
  /// <summary>
  /// Expands margin into the four physical margin properties only; the relative ids are passed as
  /// zero.
  /// </summary>
  internal class MarginProperty : FourPartPropertyExpander
  {
    public MarginProperty() : base(
    //the last four arguments (abstract properties) are meaningless for margins, just for generalisation
    	Ids.MARGIN_TOP,
	    Ids.MARGIN_RIGHT,
	    Ids.MARGIN_BOTTOM,
	    Ids.MARGIN_LEFT,
	    0,0,0,0,
		PrecisionLevels.MARGIN)
	{}

	public override string getName() {return getPropertyName();}	

    public new static String getPropertyName() {return "margin";}
  }
}
