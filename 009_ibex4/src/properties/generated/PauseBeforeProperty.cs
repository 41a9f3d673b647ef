/*
 * Links the "pause-before" name to its id; it adds no starting value, default or parsing to the
 * Property base.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  internal class PauseBeforeProperty : Property
  {
	public static new String getPropertyName(){return "pause-before";}
	public override int getId(){return Ids.PAUSE_BEFORE;}

	public override string getName() {return getPropertyName();}
	public PauseBeforeProperty(FRenderingContext rc) : base(rc) {}
  }
}
