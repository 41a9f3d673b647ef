/*
 * Represents the absolute-position property, reporting its name and id; initialise sets the
 * specified value to "auto", the same string getDefault returns.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  /// Class generated automatically. Do not modify.
  internal class AbsolutePositionProperty : Property
  {
	public static new String getPropertyName(){return "absolute-position";}
	public override int getId(){return Ids.ABSOLUTE_POSITION;}

	public override void initialise(FRenderingContext rc)
	{
		setSpecified(rc, "auto");
	}

	public static String getDefault(FRenderingContext rc)
	{
		// Keep this equal to the value initialise sets, so that both paths agree on the default.
		return "auto";
	}
	public override string getName() {return getPropertyName();}
	public AbsolutePositionProperty(FRenderingContext rc) : base(rc) {}
  }
}
