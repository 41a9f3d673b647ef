/*
 * Defines the bottom offset on the length/percentage/auto base, with "auto" as both the
 * initialised value and the default, and percentages tied to height.
 */
using System;
using ibex4.renderer;
using ibex4.logging;
using ibex4.constants;
using ibex4.properties.bases;

namespace ibex4.properties.generated
{
  /// Class generated automatically. Do not modify.
  internal class BottomProperty : LengthPercentageAutoInherit
  {
	public static new String getPropertyName(){return "bottom";}

	public override int getId(){return Ids.BOTTOM;}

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
	/// This is a vertical offset, so the base is told that percentages refer to height; left and
	/// right pass width instead.
	/// </summary>
	public BottomProperty(FRenderingContext rc) : base(rc, ePercentRefersTo.height){} 

  }
}
