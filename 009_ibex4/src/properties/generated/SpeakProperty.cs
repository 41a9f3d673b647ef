/*
 * Names the "speak" property and gives its id, leaving initialisation and parsing to Property.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  internal class SpeakProperty : Property
  {
	public static new String getPropertyName(){return "speak";}
	public override int getId(){return Ids.SPEAK;}

	public override string getName() {return getPropertyName();}
	public SpeakProperty(FRenderingContext rc) : base(rc) {}
  }
}
