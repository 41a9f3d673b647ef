/*
 * Supplies ids and the PAGE_BREAK_BEFORE precision level to the shared page-break expander. The
 * mapping of each keyword to a pair of values lives entirely in that base class.
 */
using System;
using ibex4.constants;


namespace ibex4.properties.shorthand
{
  /// <summary>
  /// page-break-before drives break-before together with keep-with-previous.
  /// </summary>
  internal class PageBreakBeforeProperty : PageBreakExpanderProperty
  {
	public PageBreakBeforeProperty() : base(Ids.BREAK_BEFORE,Ids.KEEP_WITH_PREVIOUS,PrecisionLevels.PAGE_BREAK_BEFORE) {}
	public override string getName() {return getPropertyName();}
    public new static String getPropertyName() {return "page-break-before";}
  }
}
