/*
 * Base for shorthands that take one to four space-separated values and spread them over four sides
 * in CSS order: top, right, bottom, left. Each side is set through one call that carries a
 * physical id and the relative id for the same position. A subclass therefore passes eight ids and
 * a precision level to the constructor and adds nothing else. Every set call made by
 * createRealProperties uses that one precision level.
 */
using System;
using ibex4.constants;
using ibex4.renderer;
using ibex4.logical;
using ibex4.logging;
using ibex4.regularex;

namespace ibex4.properties.shorthand
{
  internal abstract class FourPartPropertyExpander : ShortHandPropertyExpander
  {
    /// <summary>
    /// Physical side ids; each is always passed together with the relative id of the same position.
    /// </summary>
    private int _idOfTopProperty;
    private int _idOfRightProperty;
    private int _idOfBottomProperty;
    private int _idOfLeftProperty;

	/// <summary>
	/// Relative ids paired with the physical ones. Subclasses without relative properties repeat
	/// the physical ids or pass zeros.
	/// </summary>
	private int _idOfBeforeProperty;
	private int _idOfEndProperty;
	private int _idOfAfterProperty;
	private int _idOfStartProperty;

	/// <summary>
	/// The precision level passed to every set call, the same for all four sides.
	/// </summary>
	private int _precisionLevel;

	/// <summary>
	/// Arguments come in top, right, bottom, left order, then before, end, after, start. The
	/// assignments go to named fields, so their order inside the constructor does not matter.
	/// </summary>
	public FourPartPropertyExpander(int nameTop, 
									int nameRight,
									int nameBottom,
									int nameLeft,
									int nameBefore,
									int nameEnd,
									int nameAfter,
									int nameStart,
									int precisionLevel)
	{
		_idOfTopProperty = nameTop;
		_idOfLeftProperty = nameLeft;
		_idOfBottomProperty = nameBottom;
		_idOfRightProperty = nameRight;

		_idOfBeforeProperty = nameBefore;
		_idOfStartProperty = nameStart;
		_idOfAfterProperty = nameAfter;
		_idOfEndProperty = nameEnd;

		_precisionLevel = precisionLevel;
	}

    /// <summary>
    /// The value is split on single spaces. One part gives all four sides the whole string. Two
    /// parts give top and bottom the first, and right and left the second. Three parts give top,
    /// then right and left, then bottom. Four parts go top, right, bottom, left. Example: "1pt 2pt
    /// 3pt" sets top 1pt, right and left 2pt, and bottom 3pt.
    /// </summary>
    public override void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string s)
    {
    	String[] parts = RegexWrapper.Split(s," ");

//		as we are in an ObjectWithAttributes we dont have an XSL FO to get the writing direction from, so assume direction is ltr

    	if (parts.Length == 1)
    	{
	        setAttributeIfNotAlreadySet(rc,container,_idOfTopProperty,_idOfBeforeProperty,s,_precisionLevel);
	        setAttributeIfNotAlreadySet(rc,container,_idOfRightProperty,_idOfEndProperty,s,_precisionLevel);
	        setAttributeIfNotAlreadySet(rc,container,_idOfBottomProperty,_idOfAfterProperty,s,_precisionLevel);
	        setAttributeIfNotAlreadySet(rc,container,_idOfLeftProperty,_idOfStartProperty,s,_precisionLevel);
	    }
    	else if (parts.Length == 2)
    	{
	        setAttributeIfNotAlreadySet(rc,container,_idOfTopProperty,_idOfBeforeProperty,parts[0],_precisionLevel);
	        setAttributeIfNotAlreadySet(rc,container,_idOfBottomProperty,_idOfAfterProperty,parts[0],_precisionLevel);
	        setAttributeIfNotAlreadySet(rc,container,_idOfRightProperty,_idOfEndProperty,parts[1],_precisionLevel);
	        setAttributeIfNotAlreadySet(rc,container,_idOfLeftProperty,_idOfStartProperty,parts[1],_precisionLevel);
	    }
    	else if (parts.Length == 3)
    	{
	        setAttributeIfNotAlreadySet(rc,container,_idOfTopProperty,_idOfBeforeProperty,parts[0],_precisionLevel);
	        setAttributeIfNotAlreadySet(rc,container,_idOfRightProperty,_idOfEndProperty,parts[1],_precisionLevel);
	        setAttributeIfNotAlreadySet(rc,container,_idOfLeftProperty,_idOfStartProperty,parts[1],_precisionLevel);
	        setAttributeIfNotAlreadySet(rc,container,_idOfBottomProperty,_idOfAfterProperty,parts[2],_precisionLevel);
	    }
    	else if (parts.Length == 4)
    	{
	        setAttributeIfNotAlreadySet(rc,container,_idOfTopProperty,_idOfBeforeProperty,parts[0],_precisionLevel);
	        setAttributeIfNotAlreadySet(rc,container,_idOfRightProperty,_idOfEndProperty,parts[1],_precisionLevel);
	        setAttributeIfNotAlreadySet(rc,container,_idOfBottomProperty,_idOfAfterProperty,parts[2],_precisionLevel);
	        setAttributeIfNotAlreadySet(rc,container,_idOfLeftProperty,_idOfStartProperty,parts[3],_precisionLevel);
	    }
	    else
	    {
	    	// Five or more parts set no side and only log a warning.
	    	Logger.getLogger().warning("Could not set compound property from value '" + s + "'");
	    }
    }
  }
}
