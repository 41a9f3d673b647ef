/*
 * Names the "richness" property and gives its id; initialisation and everything else come from
 * Property.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  internal class RichnessProperty : Property
  {
	public static new String getPropertyName(){return "richness";}
	public override int getId(){return Ids.RICHNESS;}

	public override string getName() {return getPropertyName();}
	public RichnessProperty(FRenderingContext rc) : base(rc) {}
  }
}
