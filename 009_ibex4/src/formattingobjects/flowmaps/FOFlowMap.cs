/*
 * Models a flow map as a small tree. The map holds assignments, and each assignment pairs one
 * source list of flow-name specifiers with one target list of region-name specifiers. A lookup
 * runs downward: the map asks each assignment, the assignment hands off to its source list, and
 * the list compares the requested name with property 300 of every specifier. Target lists are
 * filled and read by callers but take no part in matching.
 */
using System;
using ibex4.collections;
using ibex4.renderer;

namespace ibex4.formattingobjects.flowmaps;

internal class FOFlowMap : FormattingObject
{
	/// <summary>
	/// Holds FOFlowAssignment objects added through push_back; the lookup casts every entry back to
	/// that type.
	/// </summary>
	private ExtendedList<object> _assignments =
		new ExtendedList<object>();
	public FOFlowMap(FRenderingContext rc): base (rc) {}

	public void push_back (FOFlowAssignment ass)
	{
		_assignments.push_back (ass);
	}

	public ExtendedList<object> getAssignments()
	{
		return _assignments;
	}

	/// <summary>
	/// Returns true at the first assignment whose source list names flow_name; an empty map, or one
	/// with no matching assignment, gives false.
	/// </summary>
	public bool getMapsThisFlowName (string flow_name)
	{
		if (ExtendedList<object>.empty (_assignments))
			return false;

		foreach (object o in _assignments)
		{
			FOFlowAssignment assignment = (FOFlowAssignment) o;

			if (assignment.getMapsThisFlowName (flow_name))
				return true;
		}

		return false;
	}
}

internal class FOFlowAssignment : FormattingObject
{
	/// <summary>
	/// Null until setSource is called; getMapsThisFlowName then reports no match instead of
	/// dereferencing it.
	/// </summary>
	private FOFlowSourceList _source_list;
	private FOFlowTargetList _target_list;

	public FOFlowAssignment (FRenderingContext rc) : base (rc) { }

	public void setSource (FOFlowSourceList src)
	{
		_source_list = src;
	}

	public FOFlowSourceList getSourceList()
	{
		return _source_list;
	}

	public FOFlowAssignment setTarget (FOFlowTargetList target)
	{
		_target_list = target;
		return this;
	}

	public FOFlowTargetList getTargetList()
	{
		return _target_list;
	}

	public bool getMapsThisFlowName (string flow_name)
	{
		if (_source_list == null)
			return false;

		return _source_list.getMapsThisFlowName (flow_name);
	}
}

internal class FOFlowSourceList : FormattingObject
{
	private ExtendedList<object> _flowNameSpecifiers =
		new ExtendedList<object>();

	public FOFlowSourceList (FRenderingContext rc) : base (rc) { }

	public void push_back (FOFlowNameSpecifier spec)
	{
		_flowNameSpecifiers.push_back (spec);
	}

	public ExtendedList<object> getFlowNameSpecifiers()
	{
		return _flowNameSpecifiers;
	}

	public bool getMapsThisFlowName (string flow_name)
	{
		if (ExtendedList<object>.empty (_flowNameSpecifiers))
			return false;

		foreach (object o in _flowNameSpecifiers)
		{
			FOFlowNameSpecifier spec = (FOFlowNameSpecifier) o;

			string source = spec.@get (300)
				.getSpecifiedWithUnits();

			// Uses case-sensitive string equality, so flow_name must be non-null; a list with no
			// specifiers matches nothing.
			if (flow_name.Equals (source))
				return true;
		}

		return false;
	}
}

internal class FOFlowTargetList : FormattingObject
{
	private ExtendedList<object> _regionNameSpecifiers =
		new ExtendedList<object>();

	public FOFlowTargetList (FRenderingContext rc) : base (rc) { }

	public void push_back (FORegionNameSpecifier spec)
	{
		_regionNameSpecifiers.push_back (spec);
	}

	public ExtendedList<object> getRegionNameSpecifiers()
	{
		return _regionNameSpecifiers;
	}
}

internal class FOFlowNameSpecifier : FormattingObject
{
	public FOFlowNameSpecifier (FRenderingContext rc) : base (rc) { }

	public FOFlowNameSpecifier (FRenderingContext rc, string flowName) :
		base (rc)
	{
		// Stores the name under property 300, the same property the source-list lookup reads back.
		setProperty (
			300, flowName);
	}
}

internal class FORegionNameSpecifier : FormattingObject
{
	public FORegionNameSpecifier (FRenderingContext rc) : base (rc) { }

	public FORegionNameSpecifier (FRenderingContext rc, string regionName) :
		base (rc)
	{
		setProperty (
			302, regionName);
	}
}
