/*
 * Overrides the unimplemented-shorthand base to expand CSS white-space into linefeed-treatment,
 * white-space-collapse, white-space-treatment and wrap-option, all at WHITE_SPACE precision. Only
 * normal, pre and no-wrap (also written nowrap) are handled. Any other value, such as pre-wrap,
 * sets nothing and logs nothing in this method.
 */
using System;
using ibex4.constants;
using ibex4.renderer;
using ibex4.logical;

namespace ibex4.properties.shorthand
{
  internal class WhiteSpaceShorthandExpander : UnimplementedShortHandProperty
  {
    public override string getName() {return getPropertyName();	}
    public new static String getPropertyName() {return "white-space";}
    
    /// <summary>
    /// Each handled keyword sets all four properties, so a container never gets only part of the
    /// expansion from this shorthand.
    /// </summary>
    public override void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string white_space)
    {
		// "normal" turns linefeeds into spaces, collapses runs of white space, drops spaces next
		// to linefeeds and allows wrapping.
		if ("normal".Equals(white_space))
		{
		    setAttributeIfNotAlreadySet(rc, container, 
		    							Ids.LINEFEED_TREATMENT, 
		    							"treat-as-space",
		                                PrecisionLevels.WHITE_SPACE);
		    setAttributeIfNotAlreadySet(rc, container, 
		                                Ids.WHITE_SPACE_COLLAPSE, 
		                                "true",
		                                PrecisionLevels.WHITE_SPACE);
		    setAttributeIfNotAlreadySet(rc, container, 
		                                Ids.WHITE_SPACE_TREATMENT, 
		                                "ignore-if-surrounding-linefeed",
		                                PrecisionLevels.WHITE_SPACE);
		    setAttributeIfNotAlreadySet(rc, container, 
		                                Ids.WRAP_OPTION, 
		                                "wrap",
		                                PrecisionLevels.WHITE_SPACE);
	    }
	    else if ("pre".Equals(white_space))
	    {
	        // "pre" keeps linefeeds and white space exactly as written and turns wrapping off.
	        setAttributeIfNotAlreadySet(rc, container, 
	                                    Ids.LINEFEED_TREATMENT, 
	                                    "preserve",
	                                    PrecisionLevels.WHITE_SPACE);
	        setAttributeIfNotAlreadySet(rc, container, 
	                                    Ids.WHITE_SPACE_COLLAPSE, 
	                                    "false",
	                                    PrecisionLevels.WHITE_SPACE);
	        setAttributeIfNotAlreadySet(rc, container, 
	                                    Ids.WHITE_SPACE_TREATMENT,
	                                    "preserve",
	                                    PrecisionLevels.WHITE_SPACE);
	        setAttributeIfNotAlreadySet(rc, container, 
	                                    Ids.WRAP_OPTION, 
	                                    "no-wrap",
	                                    PrecisionLevels.WHITE_SPACE);
	    }
	    else if ("no-wrap".Equals(white_space) || "nowrap".Equals(white_space))
	    {
	        // The two spellings produce the same result: the same handling as "normal" for
	        // linefeeds and spaces, except that wrap-option becomes "no-wrap".
	        setAttributeIfNotAlreadySet(rc, container, 
	                                    Ids.LINEFEED_TREATMENT, 
	                                    "treat-as-space",
	                                    PrecisionLevels.WHITE_SPACE);
	        setAttributeIfNotAlreadySet(rc, container, 
	                                    Ids.WHITE_SPACE_COLLAPSE, 
	                                    "true",
	                                    PrecisionLevels.WHITE_SPACE);
	        setAttributeIfNotAlreadySet(rc, container, 
	                                    Ids.WHITE_SPACE_TREATMENT, 
	                                    "ignore-if-surrounding-linefeed",
	                                    PrecisionLevels.WHITE_SPACE);
	        setAttributeIfNotAlreadySet(rc, container, 
	                                    Ids.WRAP_OPTION, 
	                                    "no-wrap",
	                                    PrecisionLevels.WHITE_SPACE);
		}
    }
  }
}
