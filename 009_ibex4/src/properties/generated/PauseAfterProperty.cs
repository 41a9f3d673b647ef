/*
 * Maps the "pause-after" name to its id; no initialise override, so the Property base supplies all
 * other behaviour.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  internal class PauseAfterProperty : Property
  {
	public static new String getPropertyName(){return "pause-after";}
	public override int getId(){return Ids.PAUSE_AFTER;}

	public override string getName() {return getPropertyName();}
	public PauseAfterProperty(FRenderingContext rc) : base(rc) {}
  }
}
