/*
 * Pairs the "cue-after" property name with its id; no initialise override, so no starting value is
 * assigned in this class.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  /// Class generated automatically. Do not modify.
  internal class CueAfterProperty : Property
  {
	public static new String getPropertyName(){return "cue-after";}
	public override int getId(){return Ids.CUE_AFTER;}

	public override string getName() {return getPropertyName();}
	public CueAfterProperty(FRenderingContext rc) : base(rc) {}
  }
}
