/*
 * Names the "stress" property and gives its id; initialisation and value handling come from
 * Property.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  internal class StressProperty : Property
  {
	public static new String getPropertyName(){return "stress";}
	public override int getId(){return Ids.STRESS;}

	public override string getName() {return getPropertyName();}
	public StressProperty(FRenderingContext rc) : base(rc) {}
  }
}
