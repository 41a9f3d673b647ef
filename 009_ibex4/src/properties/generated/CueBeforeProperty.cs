/*
 * Maps the "cue-before" name to its id and relies on the Property base for everything else,
 * including initialisation.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  internal class CueBeforeProperty : Property
  {
	public static new String getPropertyName(){return "cue-before";}
	public override int getId(){return Ids.CUE_BEFORE;}

	public override string getName() {return getPropertyName();}
	public CueBeforeProperty(FRenderingContext rc) : base(rc) {}
  }
}
