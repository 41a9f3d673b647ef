/*
 * Carries a remaining mps amount and top-of-page and top-of-column flags from a parent area to its
 * children, along with padding, orphans, clipping and the parent object. A child context can be
 * built with the copy constructor and then adjusted through setChildContextMPSFromParentContext
 * and setAtTopOfPage(parent, solution). The setters return this so calls can be chained.
 */
using ibex4.formattingobjects;
using ibex4.layout;
using ibex4.logical;

namespace ibex4.utils;

class GetAreaContext
{
    public ObjectWithAttributes parent;

    int _mps ;

    bool _at_top_of_page ;

    bool _at_top_of_column ;

			
    public int padding;
    public int orphans;
    public bool clipping;

			
    public GetAreaContext()
    {
    }
				
    /// <summary>
    /// Padding, orphans, clipping and parent stay at their defaults here; only the copy constructor
    /// copies them.
    /// </summary>
    public GetAreaContext(int mps, bool at_top_of_page, bool at_top_of_column)
    {
        this._mps = mps;
        this._at_top_of_page = at_top_of_page;
        this._at_top_of_column = at_top_of_column;
    }
				
    public GetAreaContext(GetAreaContext other)
    {
        this._mps = other._mps;
        this._at_top_of_page = other._at_top_of_page;
        this._at_top_of_column = other._at_top_of_column;
        this.padding = other.padding;
        clipping = other.clipping;
        this.orphans = other.orphans;
        this.parent = other.parent;
    }
    public bool getAtTopOfPage()
    {
        return _at_top_of_page;
    }

    public bool getAtTopOfColumn()
    {
        return _at_top_of_column;
    }

    public GetAreaContext setAtTopOfPage(bool value)
    {
        _at_top_of_page = value;
        return this;
    }

    public GetAreaContext setAtTopOfColumn(bool value)
    {
        _at_top_of_column = value;
        return this;
    }
				
    public int getMps()
    {
        return _mps;
    }
				
    public GetAreaContext setMps(int mps)
    {
        this._mps = mps;
        return this;
    }
				
    /// <summary>
    /// Stays at top of page only if the parent is, and the solution either lays its children out
    /// horizontally or has no sub-solutions; a vertical stack with sub-solutions clears the flag.
    /// </summary>
    public void setAtTopOfPage(GetAreaContext parent_context, FSolution solution)
    {
        if (!parent_context._at_top_of_page)
        {
            _at_top_of_page = false;
            return;
        }
        if (solution.getChildrenAreHorizontal())
        {
            _at_top_of_page = true;
            return;
        }
        if (solution.getSubSolutionCount() == 0)
        {
            _at_top_of_page = true;
            return;
        }
		_at_top_of_page = false;
    }
				
    public void setChildContextMPSFromParentContext(GetAreaContext parent_context, ObjectWithAttributes parent_object)
    {
        // Example: parent mps 10000, space before 500 and parent padding 200 leave 9300 for the
        // child.
        _mps = parent_context.getMps() - parent_object.space_before - parent_context.padding;
    }
				
    public void reduceMpsBy(int delta)
    {
        _mps -= delta;
    }
}
