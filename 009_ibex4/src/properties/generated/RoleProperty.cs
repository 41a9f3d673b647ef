/*
 * Represents the role property; its name and id are fixed, and both initialise and getDefault use
 * "none", so the two paths agree.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  /// Class generated automatically. Do not modify.
  internal class RoleProperty : Property
  {
	public static new String getPropertyName(){return "role";}
	public override int getId(){return Ids.ROLE;}

	public override void initialise(FRenderingContext rc)
	{
		setSpecified(rc, "none");
	}

	public static String getDefault(FRenderingContext rc)
	{
		return "none";
	}
	public override string getName() {return getPropertyName();}
	public RoleProperty(FRenderingContext rc) : base(rc) {}
  }
}
