/*
 * Maps the "speak-header" name to its id; it sets no starting value and adds nothing else to
 * Property.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  internal class SpeakHeaderProperty : Property
  {
	public static new String getPropertyName(){return "speak-header";}
	public override int getId(){return Ids.SPEAK_HEADER;}

	public override string getName() {return getPropertyName();}
	public SpeakHeaderProperty(FRenderingContext rc) : base(rc) {}
  }
}
