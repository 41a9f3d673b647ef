/*
 * Names the "pitch" property and gives its id, leaving initialisation and value handling to
 * Property.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  internal class PitchProperty : Property
  {
	public static new String getPropertyName(){return "pitch";}
	public override int getId(){return Ids.PITCH;}

	public override string getName() {return getPropertyName();}
	public PitchProperty(FRenderingContext rc) : base(rc) {}
  }
}
