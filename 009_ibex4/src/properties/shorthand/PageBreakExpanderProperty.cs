/*
 * Base for page-break shorthands: a subclass supplies one break id, one keep id and a precision
 * level. createRealProperties then turns a CSS keyword into a value for each of the two
 * properties.
 */
using System;
using ibex4.constants;
using ibex4.renderer;
using ibex4.logical;
using ibex4.logging;

namespace ibex4.properties.shorthand
{

  internal abstract class PageBreakExpanderProperty : ShortHandPropertyExpander
  {
	/// <summary>
	/// Target ids and the precision level, fixed at construction and used by every set call below.
	/// </summary>
	private int _breakProperty;
	private int _keepProperty;
	private int _precisionLevel;

	public PageBreakExpanderProperty(int breakId, int keepId, int precisionLevel)
	{
		_breakProperty = breakId;
		_keepProperty = keepId;
		_precisionLevel = precisionLevel;
	}

	/// <summary>
	/// "always" sets break to "page", "left" sets it to "even-page" and "right" sets it to
	/// "odd-page". In each of these cases keep is "auto". Matching is exact and case-sensitive, and
	/// because each literal calls Equals, a null value matches nothing and causes no exception.
	/// </summary>
	public override void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string s)
    {
		// "auto" sets break and keep to "auto"; "avoid" sets break to "auto" and keep to "always".
		if ("auto".Equals(s))
		{
	        setAttributeIfNotAlreadySet(rc, container, _breakProperty, "auto", _precisionLevel);
			setAttributeIfNotAlreadySet(rc, container, _keepProperty, "auto", _precisionLevel);
		}
		else if ("always".Equals(s))
		{
	        setAttributeIfNotAlreadySet(rc, container, _breakProperty, "page", _precisionLevel);
			setAttributeIfNotAlreadySet(rc, container, _keepProperty, "auto", _precisionLevel);
		}
		else if ("avoid".Equals(s))
		{
	        setAttributeIfNotAlreadySet(rc, container, _breakProperty, "auto", _precisionLevel);
			setAttributeIfNotAlreadySet(rc, container, _keepProperty, "always", _precisionLevel);
		}
		else if ("left".Equals(s))
		{
	        setAttributeIfNotAlreadySet(rc, container, _breakProperty, "even-page", _precisionLevel);
			setAttributeIfNotAlreadySet(rc, container, _keepProperty, "auto", _precisionLevel);
		}
		else if ("right".Equals(s))
		{
	        setAttributeIfNotAlreadySet(rc, container, _breakProperty, "odd-page", _precisionLevel);
			setAttributeIfNotAlreadySet(rc, container, _keepProperty, "auto", _precisionLevel);
		}
		else
		{
	       	// Any value not matched above, null included, sets neither property and only logs a
	       	// warning.
	       	Logger.getLogger().warning(" attribute set to '"+s+"' which is not valid ");
		}

	}
  }
}
