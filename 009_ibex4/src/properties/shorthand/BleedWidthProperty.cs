/*
 * Expands the ibex:bleed-width shorthand over four bleed width sides at the BLEED_WIDTH precision
 * level.
 */
using System;
using ibex4.constants;

namespace ibex4.properties.shorthand
{
  internal class BleedWidthProperty : FourPartPropertyExpander
  {
    /// <summary>
    /// The same four ids fill both the physical and the relative slots, so each side is paired with
    /// itself.
    /// </summary>
    public BleedWidthProperty() : base(
    	Ids.IBEX_BLEED_TOP_WIDTH,
	    Ids.IBEX_BLEED_RIGHT_WIDTH,
	    Ids.IBEX_BLEED_BOTTOM_WIDTH,
	    Ids.IBEX_BLEED_LEFT_WIDTH,
	    Ids.IBEX_BLEED_TOP_WIDTH,
	    Ids.IBEX_BLEED_RIGHT_WIDTH,
	    Ids.IBEX_BLEED_BOTTOM_WIDTH,
	    Ids.IBEX_BLEED_LEFT_WIDTH,
	    PrecisionLevels.BLEED_WIDTH)
	{}

    public override string getName(){ return getPropertyName(); }
    public new static String getPropertyName() {return "ibex:bleed-width";}
  }
}
