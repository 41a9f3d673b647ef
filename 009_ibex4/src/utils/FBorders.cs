using ibex4.constants;
using ibex4.color;

namespace ibex4.utils;

/// <summary>
/// One border record per column offset. The records are chained through next to cover the column
/// group.
/// </summary>
class FBorders : ICloneable
{
    public int column_offset;
    public int width_top, width_bottom, width_left, width_right, width_start, width_end;
    public int width_top_uncollapsed, width_bottom_uncollapsed, width_left_uncollapsed, width_right_uncollapsed;
    public EBorderStyle style_top, style_bottom, style_left, style_right;
    public FOColour color_top, color_bottom, color_left, color_right;
    public EBorderCollapsedFrom from_before, from_after, from_start, from_end;

    public FBorders next;
    /// <summary>
    /// Makes a deep copy of the next chain so a cloned group does not share links with the
    /// original. The colours are still shared.
    /// </summary>
    public object Clone()
    {
        if (next == null)
            return this.MemberwiseClone();
        var c = (FBorders)this.MemberwiseClone();
        c.next = (FBorders)this.next.Clone();
        return c;
    }

    public void setBordersWidthsToZero()
    {
        width_top = 0;
        width_bottom = 0;
        width_left = 0;
        width_right = 0;
        width_start = 0;
        width_end = 0;
    }

    /// <summary>
    /// Compares widths, styles and colours of this record only. column_offset, the uncollapsed
    /// widths and the next chain are ignored.
    /// </summary>
    public bool sameAs(FBorders other)
    {
       if(other.width_top != this.width_top)
			return false;
		if(other.width_bottom != this.width_bottom)
			return false;
		if(other.width_left != this.width_left)
			return false;
		if(other.width_right != this.width_right)
			return false;
        if (other.width_end != this.width_end)
            return false;
        if (other.width_start != this.width_start)
            return false;
        if (other.style_top != this.style_top)
            return false;
        if (other.style_bottom != this.style_bottom)
            return false;
        if (other.style_left != this.style_left)
            return false;
        if (other.style_right != this.style_right)
            return false;

        // Two null colours count as equal. A null on only one side counts as different.
        if (this.color_top == null)
        {
            if (other.color_top != null)
                return false;
        }
        else
        {
            if (!this.color_top.Equals(other.color_top))
                return false;
        }

        if (this.color_bottom == null)
        {
            if (other.color_bottom != null)
                return false;
        }
        else
        {
            if (!this.color_bottom.Equals(other.color_bottom))
                return false;
        }

        if (this.color_left == null)
        {
            if (other.color_left != null)
                return false;
        }
        else
        {
            if (!this.color_left.Equals(other.color_left))
                return false;
        }
        if (this.color_right == null)
        {
            if (other.color_right != null)
                return false;
        }
        else
        {
            if (!this.color_right.Equals(other.color_right))
                return false;
        }

        return true;
    }

    //return the max width from a chain of border cells
    public int getMaxBorderWidthAfter()
    {
        // Scans the whole chain. If every width is negative the result is 0.
        int result = 0;
        FBorders fb = this;
		while(fb != null)
		{
            result = Math.Max(result, fb.width_bottom);
			fb = fb.next;
		}
		return result;
    }
    
    //return the max uncollapsed width from a chain of border cells
    public int getMaxBorderWidthAfterUncollapsed()
    {
		// With no chain it returns the value as is, even a negative one. With a chain the floor is
		// 0.
		if(next == null)
			return this.width_bottom_uncollapsed;
        int result = 0;
        FBorders fb = this;
        while (fb != null)
        {
            result = Math.Max(result, fb.width_bottom_uncollapsed);
            fb = fb.next;
        }
        return result;
    }
    //return the max width from a chain of border cells
    public int getMaxBorderWidthBefore()
    {
        // With a single record a negative width is returned as is. The chain scan floors at 0.
        if(next == null)
			return this.width_top;
        int result = 0;
        FBorders fb = this;
        while (fb != null)
        {
            result = Math.Max(result, fb.width_top);
            fb = fb.next;
        }
        return result;
    }
    
    //return the max uncollapsed width from a chain of border cells
    public int getMaxBorderWidthBeforeUncollapsed()
    {
		if(next == null)
			return this.width_top_uncollapsed;
        int result = 0;
        FBorders fb = this;
        while (fb != null)
        {
            result = Math.Max(result, fb.width_top_uncollapsed);
            fb = fb.next;
        }
        return result;
    }
    
    //look around this border group for any of them with a non-zero width
    public bool getHasAnyNonZero()
    {
        FBorders fb = this;
        while (fb != null)
        {
            // Only the top, bottom, left and right widths are checked. Start and end widths are
            // ignored.
            if (fb.width_top > 0 || fb.width_bottom > 0 || fb.width_left > 0 || fb.width_right > 0)
                return true;
            fb = fb.next;
        }
        return false;
    }
    //returns the border width for the widths assigned to the given table column number
    public int getWidthTop(int colno)
    {
        // The first record whose column_offset equals colno wins. If none matches the result is 0.
        var fb = this;
        while (fb != null)
        {
            if (fb.column_offset == colno)
            {
                // A border with style None counts as zero width, whatever width is stored.
                if (fb.style_top == EBorderStyle.None)
                    return 0;
                return fb.width_top;
            }
            fb = fb.next;
        }
        return 0;
    }
    //returns the border width for the widths assigned to the given table column number
    public int getWidthBottom(int colno)
    {
        var fb = this;
        while (fb != null)
        {
            if (fb.column_offset == colno)
            {
                if (fb.style_bottom == EBorderStyle.None)
                    return 0;
                return fb.width_bottom;
            }
            fb = fb.next;
        }
        return 0;
    }
    //returns the border width for the widths assigned to the given table column number
    public int getWidthLeft(int colno)
    {
        var fb = this;
        while (fb != null)
        {
            if (fb.column_offset == colno)
            {
                // Unlike top and bottom, the width is returned without checking the style.
                return fb.width_left;
            }
            fb = fb.next;
        }
        return 0;
    }
    //returns the border width for the widths assigned to the given table column number
    public int getWidthRight(int colno)
    {
        var fb = this;
        while (fb != null)
        {
            if (fb.column_offset == colno)
            {
                return fb.width_right;
            }
            fb = fb.next;
        }
        return 0;
    }
    //returns the border style for the widths assigned to the given table column number
    public EBorderStyle getStyleBefore(int colno)
    {
        // If no record matches the column, the style is None.
        var fb = this;
        while (fb != null)
        {
            if (fb.column_offset == colno)
            {
                return fb.style_top;
            }
            fb = fb.next;
        }
        return EBorderStyle.None;
    }
    //returns the border style for the widths assigned to the given table column number
    public EBorderStyle getStyleAfter(int colno)
    {
        var fb = this;
        while (fb != null)
        {
            if (fb.column_offset == colno)
            {
                return fb.style_bottom;
            }
            fb = fb.next;
        }
        return EBorderStyle.None;
    }
    //returns the border style for the widths assigned to the given table column number
    public EBorderStyle getStyleStart(int colno)
    {
        var fb = this;
        while (fb != null)
        {
            if (fb.column_offset == colno)
            {
                return fb.style_left;
            }
            fb = fb.next;
        }
        return EBorderStyle.None;
    }
    //returns the border style for the widths assigned to the given table column number
    public EBorderStyle getStyleEnd(int colno)
    {
        var fb = this;
        while (fb != null)
        {
            if (fb.column_offset == colno)
            {
                return fb.style_right;
            }
            fb = fb.next;
        }
        return EBorderStyle.None;
    }
    //returns the border colour for the widths assigned to the given table column number
    public FOColour getColorBefore(int colno)
    {
        // If no record matches the column, the colour is null, as it also is when the colour was
        // never set.
        var fb = this;
        while (fb != null)
        {
            if (fb.column_offset == colno)
            {
                return fb.color_top ;
            }
            fb = fb.next;
        }
        return null;
    }
    //returns the border colour for the widths assigned to the given table column number
    public FOColour getColorAfter(int colno)
    {
        var fb = this;
        while (fb != null)
        {
            if (fb.column_offset == colno)
            {
                return fb.color_bottom ;
            }
            fb = fb.next;
        }
        return null;

    }
    //returns the border colour for the widths assigned to the given table column number
    public FOColour getColorStart(int colno)
    {
        var fb = this;
        while (fb != null)
        {
            if (fb.column_offset == colno)
            {
                return fb.color_left ;
            }
            fb = fb.next;
        }
        return null;

    }
    //returns the border colour for the widths assigned to the given table column number
    public FOColour getColorEnd(int colno)
    {
        var fb = this;
        while (fb != null)
        {
            if (fb.column_offset == colno)
            {
                return fb.color_right ;
            }
            fb = fb.next;
        }
        return null;

    }
   

}
