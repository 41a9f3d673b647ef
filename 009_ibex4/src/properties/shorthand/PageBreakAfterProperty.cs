/*
 * Gives the shared page-break expander the break-after and keep-with-next ids, plus the
 * PAGE_BREAK_AFTER precision level.
 */
using System;
using ibex4.constants;


namespace ibex4.properties.shorthand
{
  internal class PageBreakAfterProperty : PageBreakExpanderProperty
  {
	public PageBreakAfterProperty() : base(Ids.BREAK_AFTER,Ids.KEEP_WITH_NEXT,PrecisionLevels.PAGE_BREAK_AFTER) {}
	public override string getName() {return getPropertyName();}
    public new static String getPropertyName() {return "page-break-after";}
  }
}
