/*
 * The static constructor fills static lookup tables of property names before any of them is first
 * used. The string maps are used as sets, with every value 1.
 * _inheritedOrShouldBeInheritedProperties lists, in ascending order, the property ids that are
 * inherited or flagged to be appended anyway.
 */
using System.Diagnostics.CodeAnalysis;
using ibex4.collections;
using ibex4.constants;

namespace ibex4.logical;

internal class PropertyConstants
{
	public static ExtendedMap<string, int> _shortHandAndCompoundPropertyList = new ExtendedMap<string, int>();
	public static ExtendedMap<string, int> _shortHandPropertyList = new ExtendedMap<string, int>();
	/// <summary>
	/// Used as a set, with each key also stored as its value.
	/// </summary>
	public static ExtendedMap<object, object> _propertiesWhichShouldNotBeTrimmed = new ExtendedMap<object, object>();

	public static int[] _inheritedOrShouldBeInheritedProperties;

	static PropertyConstants()
	{
		_propertiesWhichShouldNotBeTrimmed.Add("character", "character");
		_shortHandPropertyList.Add("background", 1);
		_shortHandPropertyList.Add("background-position", 1);
		_shortHandPropertyList.Add("border", 1);
		_shortHandPropertyList.Add("border-bottom", 1);
		_shortHandPropertyList.Add("border-color", 1);
		_shortHandPropertyList.Add("border-left", 1);
		_shortHandPropertyList.Add("border-right", 1);
		_shortHandPropertyList.Add("border-style", 1);
		_shortHandPropertyList.Add("border-spacing", 1);
		_shortHandPropertyList.Add("border-top", 1);
		_shortHandPropertyList.Add("border-width", 1);
		_shortHandPropertyList.Add("font", 1);
		_shortHandPropertyList.Add("margin", 1);
		_shortHandPropertyList.Add("padding", 1);
		_shortHandPropertyList.Add("page-break-before", 1);
		_shortHandPropertyList.Add("page-break-after", 1);
		_shortHandPropertyList.Add("page-break-inside", 1);
		_shortHandPropertyList.Add("position", 1);
		_shortHandPropertyList.Add("size", 1);
		_shortHandPropertyList.Add("vertical-align", 1);
		_shortHandPropertyList.Add("white-space", 1);
		_shortHandPropertyList.Add("text-decoration", 1);
		// The copy runs before the shorthand additions below, so border-break and the two ibex
		// names are shorthands but are missing from the combined list; the space-* names appear
		// only in the combined list.
		foreach (var it in _shortHandPropertyList)
		{
			_shortHandAndCompoundPropertyList.Add(it.Key, it.Value);
		}
		_shortHandAndCompoundPropertyList.Add("space-after", 1);
		_shortHandAndCompoundPropertyList.Add("space-end", 1);
		_shortHandAndCompoundPropertyList.Add("space-start", 1);
		_shortHandAndCompoundPropertyList.Add("space-before", 1);
		_shortHandPropertyList.Add("border-break", 1);
		_shortHandPropertyList.Add("ibex:bleed-width", 1);
		_shortHandPropertyList.Add("ibex:trim-width", 1);
		var inherited = new formattingobjects.ExtendedList<int>();
		// Scans ids 0 to 350 and keeps each id for which either flag in Ids is true.
		for (int i = 0; i < 351; ++i)
		{
			var isInherited = ibex4.constants.Ids.inherited[i];
			var appendEvenIfNotInherited = ibex4.constants.Ids.appendEvenIfNotInherited[i];
			if (isInherited || appendEvenIfNotInherited)
			{
				inherited.push_back(i);
			}
		}
		_inheritedOrShouldBeInheritedProperties = inherited.ToArray();
	}
}
