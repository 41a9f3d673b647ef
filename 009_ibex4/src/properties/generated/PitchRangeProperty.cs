/*
 * Binds the "pitch-range" name to its id; no initialise override, so no starting value is assigned
 * here.
 */
using System;
using ibex4.constants;
using ibex4.renderer;


namespace ibex4.properties.generated
{
  internal class PitchRangeProperty : Property
  {
	public static new String getPropertyName(){return "pitch-range";}
	public override int getId(){return Ids.PITCH_RANGE;}

	public override string getName() {return getPropertyName();}
	public PitchRangeProperty(FRenderingContext rc) : base(rc) {}
  }
}
