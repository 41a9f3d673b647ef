/*
 * Defines the right offset on the length/percentage/auto base, using "auto" as both the
 * initialised value and the default.
 */
using System;
using ibex4.renderer;
using ibex4.logging;
using ibex4.constants;
using ibex4.properties.bases;

namespace ibex4.properties.generated
{
  /// Class generated automatically. Do not modify.
  internal class RightProperty : LengthPercentageAutoInherit
  {
	public static new String getPropertyName(){return "right";}

	public override int getId(){return Ids.RIGHT;}

	public override void initialise(FRenderingContext rc)
	{
		setSpecified(rc, "auto");
	}

	public static String getDefault(FRenderingContext rc)
	{
		return "auto";
	}

	public override string getName() {return getPropertyName();}
	/// <summary>
	/// This is a horizontal offset, so the base is told that percentages refer to width, as with
	/// left.
	/// </summary>
	public RightProperty(FRenderingContext rc) : base(rc, ePercentRefersTo.width){} 
  }
}
