/*
 * Binds the "speak-numeral" name to its id; no initialise override, so this class assigns no
 * starting value.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  internal class SpeakNumeralProperty : Property
  {
	public static new String getPropertyName(){return "speak-numeral";}
	public override int getId(){return Ids.SPEAK_NUMERAL;}

	public override string getName() {return getPropertyName();}
	public SpeakNumeralProperty(FRenderingContext rc) : base(rc) {}
  }
}
