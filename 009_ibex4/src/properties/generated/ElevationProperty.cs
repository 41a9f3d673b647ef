/*
 * Gives the "elevation" property its name and id; it assigns no starting value and adds no parsing
 * beyond Property.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  internal class ElevationProperty : Property
  {
	public static new String getPropertyName(){return "elevation";}
	public override int getId(){return Ids.ELEVATION;}

	public override string getName() {return getPropertyName();}
	public ElevationProperty(FRenderingContext rc) : base(rc) {}
  }
}
