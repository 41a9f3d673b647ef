using System;
using ibex4.constants;
using ibex4.renderer;
using ibex4.logical;
using ibex4.logging;

namespace ibex4.properties.shorthand
{
  /// <summary>
  /// Passes zero ids to the base because this override never uses them and sets keep-together
  /// directly.
  /// </summary>
  internal class PageBreakInsideProperty : PageBreakExpanderProperty
  {
	public PageBreakInsideProperty() : base(0,0,PrecisionLevels.PAGE_BREAK_INSIDE) {}
	public override string getName() {return getPropertyName();}
    public new static String getPropertyName() {return "page-break-inside";}

	/// <summary>
	/// Accepts only "auto" and "avoid"; any other value logs a warning and leaves the property
	/// unset.
	/// </summary>
	public override void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string s)
    {
		if ("auto".Equals(s))
		{
	        setAttributeIfNotAlreadySet(rc,container,Ids.KEEP_TOGETHER,"auto",PrecisionLevels.PAGE_BREAK_INSIDE);
		}
		else if ("avoid".Equals(s))
		{ 
	        // "avoid" is expressed by setting keep-together to "always".
	        setAttributeIfNotAlreadySet(rc,container,Ids.KEEP_TOGETHER,"always",PrecisionLevels.PAGE_BREAK_INSIDE);
	    }
		else
		{
	       	Logger.getLogger().warning(" attribute set to '"+s+"' which is not valid ");
		}

	}
  }
}
