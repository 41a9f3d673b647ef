/*
 * Ties the "play-during" name to its id, with no starting value and no parsing added to the
 * Property base.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  internal class PlayDuringProperty : Property
  {
	public static new String getPropertyName(){return "play-during";}
	public override int getId(){return Ids.PLAY_DURING;}

	public override string getName() {return getPropertyName();}
	public PlayDuringProperty(FRenderingContext rc) : base(rc) {}
  }
}
