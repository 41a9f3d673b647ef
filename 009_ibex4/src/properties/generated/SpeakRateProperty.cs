/*
 * Maps the "speak-rate" name to its id and adds nothing beyond Property, not even an initial
 * value.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  internal class SpeakRateProperty : Property
  {
	public static new String getPropertyName(){return "speak-rate";}
	public override int getId(){return Ids.SPEAK_RATE;}

	public override string getName() {return getPropertyName();}
	public SpeakRateProperty(FRenderingContext rc) : base(rc) {}
  }
}
