/*
 * Expands text-decoration into the overline, underline and line-through properties by searching
 * the value for each keyword. The word order and any extra words do not matter. "none" is first
 * rewritten to all three no- keywords. Every call uses the NOT_FROM_SHORTHAND precision level.
 */
using System;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.logical;
using ibex4.constants;
namespace ibex4.properties.shorthand
{
  internal class TextDecorationProperty : ShortHandPropertyExpander
  {
    public override string getName() {return getPropertyName();}
    
    public new static String getPropertyName() {
    	return "text-decoration";
    }
     public override void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string s)
     {
		// Returns early, before the "none" rewrite, when StringHelper.empty reports the value as
		// empty.
		if (StringHelper.empty(s)) return;   
		if ("none".Equals(s))
		{
			s = "no-overline no-underline no-line-through";
		}
		// The no- form is tested first because "no-overline" also contains "overline"; in the
		// reverse order, "no-overline" would switch the overline on.
		if (s.IndexOf("no-overline") != -1)
		{
			setAttributeIfNotAlreadySet(
	            rc,container,Ids.TEXT_DECORATION_OVERLINE,"no-overline",
	            PrecisionLevels.NOT_FROM_SHORTHAND
	        );
        } 
        else if (s.IndexOf("overline") != -1)
        {
        	setAttributeIfNotAlreadySet(
	            rc,container,Ids.TEXT_DECORATION_OVERLINE,"overline",
	            PrecisionLevels.NOT_FROM_SHORTHAND
	        );
        }
        // The same ordering applies here, because "no-underline" contains "underline". Example:
        // "underline no-line-through" sets underline and no-line-through and leaves overline
        // untouched.
        if (s.IndexOf("no-underline") != -1)
		{
        	setAttributeIfNotAlreadySet(
	            rc,container,Ids.TEXT_DECORATION_UNDERLINE,"no-underline",
	            PrecisionLevels.NOT_FROM_SHORTHAND
	        );
        } 
        else if (s.IndexOf("underline") != -1) 
        {
	        setAttributeIfNotAlreadySet(
	            rc,container,Ids.TEXT_DECORATION_UNDERLINE,"underline",
	            PrecisionLevels.NOT_FROM_SHORTHAND
	        );
        }
        // A keyword that is missing from the value leaves its property unset, instead of setting
        // it to the no- form.
        if (s.IndexOf("no-line-through") != -1)
		{
	        setAttributeIfNotAlreadySet(
	            rc,container,Ids.TEXT_DECORATION_LINE_THROUGH,"no-line-through",
	            PrecisionLevels.NOT_FROM_SHORTHAND
	        );   
		} 
		else if (s.IndexOf("line-through") != -1)
		{
	        setAttributeIfNotAlreadySet(
	            rc,container,Ids.TEXT_DECORATION_LINE_THROUGH,"line-through",
	            PrecisionLevels.NOT_FROM_SHORTHAND
	        );
		}
		     	
     }
  }
}
