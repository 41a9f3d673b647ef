/*
 * Ties the "azimuth" name to its id only; initialise is not overridden, so this class sets no
 * starting value of its own.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  /// Class generated automatically. Do not modify.
  internal class AzimuthProperty : Property
  {
	public static new String getPropertyName(){return "azimuth";}
	public override int getId(){return Ids.AZIMUTH;}

	public override string getName() {return getPropertyName();}
	public AzimuthProperty(FRenderingContext rc) : base(rc) {}
  }
}
