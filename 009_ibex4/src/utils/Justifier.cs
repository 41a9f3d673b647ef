using ibex4.constants;
using ibex4.properties.generated;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.layout;
using ibex4.renderer;

namespace ibex4.utils;

class Justifier
{
	
	/// <summary>
    /// increase the width of the leaders in the Line so that they fill the space
    /// </summary>
    /// <param name="line"></param>
    /// <param name="width_to_align_in"></param>
    /// <param name="space"></param>
    /// <returns></returns>
    int expandAnyLeaders(FFOLine line, //The line 
                         int width_to_align_in,
						 int space)
	{
		ExtendedList<object> leaders = line.getLeaders();
		int total_leader_space = 0;
		if (!(ExtendedList<object>.empty(leaders)))
		{
            foreach (FOLeader flead in leaders)
			{
				//this is when this is called during alignment and after the line has been rendered
				//e.g. for line numbering it happens after we are done, so don't do it again
				if (flead.allocation_ipd == 0) //Needs to only run after rendering, presuming the leader got rendered OK
				{
					flead.recalculateWidth(); //work out the width based on its length property
					//old leaders with no width can cause trouble too, so skip them
					if ((flead.GetHasPropertyNotInherited(Ids.LEADER_LENGTH)) && (flead.@get(Ids.LEADER_LENGTH).@get(Ids.MAXIMUM).getMps(flead) <= 0))
					{
						continue; 
					}
				}
				LeaderLengthProperty lengthprop = (LeaderLengthProperty)flead.@get(Ids.LEADER_LENGTH);
				//NOTE we need to cache the value of the width of the leader and then restore it, as the space calculations
				//and contents calculations overwrite whatever is there
				ValueCache2 vc1 = new ValueCache2(line);
				vc1.store("content_inline_progression_dimension");
				ValueCache2 vc2 = new ValueCache2(flead);
				// "permit_invalid_hierarchy" is not a field that ValueCache2 knows, so only the
				// parent is actually saved and restored.
				vc2.store("permit_invalid_hierarchy").store("parent");
				line.content_ipd = width_to_align_in;
				flead.setParent(line);
				//NOTE if the leader length property is relative, it will be in the right context (see previous line)
				int w = lengthprop.@get(Ids.MAXIMUM).getMps(flead); //Length specified
				flead.setCalculatedMaxWidth(w);
				vc1.rollback();
				vc2.rollback();
				// Only leaders that can still grow add to the total.
				if (w > flead.allocation_ipd)
				{
					total_leader_space += w - flead.allocation_ipd;
				}
			} //Work out the actual space to be allocated. Scaled by a factor and stored as a delta in each Leader in the line
			if (total_leader_space > 0)
			{
                int total_allocated = 0;
                foreach (FOLeader flead in leaders)
				{
					// Each leader gets a share of space in proportion to how much it can grow.
					// Example: growths of 3000 and 1000 with 400 of space give 300 and 100. The
					// truncation leftover stays in space.
					int multiplier = (int)((double)((flead.getCalculatedMaxWidth() - flead.allocation_ipd)) / total_leader_space * space);
					flead.allocation_ipd += multiplier;
					total_allocated += multiplier;
				}
				space -= total_allocated;
			}
		}
		return space;
	}

    /// <summary>
    /// Justify the text (and the leader(s)) on the line
    /// </summary>
    /// <param name="rc">the rendering context</param>
    /// <param name="width_to_align_in">the width of the line</param>
    /// <param name="Line">the line content</param>
    public void ExpandLeaderAndSetAlignmentOffset_Justify(FRenderingContext rc, int width_to_align_in, FFOLine Line)//fo_block regions, fo_blocks box above in flow, fo_char IPD
	{
		//Notes: also leaders are justified

		Line.deleteTrailingSpaces()
			.deleteTrailingSpacesInsideLastEndOfInlineMarker()
			.deleteLeadingSpace();
		Line.setAlignmentOffset(0);
		int space = Line.GetSpaceOnLine();

		// The measured sum of words is used in place of GetSpaceOnLine when the two differ.
		int diff = width_to_align_in - Line.getSumOfWordsAndIntrusion();
		if (space != diff)
			space = diff;
		if (space <= 0) //We cannot justify if the space is negative
		{
			return; //Normally means we have one very long word
		}
		// Leaders are filled before word gaps, so any space they take is no longer spread between
		// words.
		space = expandAnyLeaders(Line, width_to_align_in, space);
		if (space < 1)
			return;
		int words = Line.size();
		int count = Line.size();

		// Inline markers at the start are not counted as words. If only one word is left, there is
		// nothing to spread.
		if (words > 1)
		{
            foreach (FInlineLevelNode fln in Line)
			{
				if (!(fln is InlineStartMarker) && !(fln is InlineEndMarker))
				{
					break;
				}
				words -= 1;
			}
		}
		if (words <= 1)
		{
			return;
		}
		FInlineLevelNode[] pcdws = new FInlineLevelNode[count];
		FInlineLevelNode[] r_bracketnodes = new FInlineLevelNode[count];
		int nodecount = 0;
		int r_bracketnodecount = 0;
		int r_brcksize = 0;

        foreach (FInlineLevelNode fln in Line)
		{
			if (fln is PCDATA_ZeroWidthElement pzwe)
			{
				continue;
			}
            // Word-break nodes take the extra space. Other nodes with letters are gathered, but
            // the counts are not used here.
            if (fln is PCDATA_WordBreakBase pwba)
            {
                pcdws[nodecount++] = fln;
			}
			else if (fln.getHasAnyLetters())
            {
                r_bracketnodes[r_bracketnodecount++] = fln;
                r_brcksize += fln.getLetterCount() - 1;
            }
        }
		//Now widen the text
		int k = space;
		if (nodecount > 0)
		{
			// Integer division. The remainder is not placed, so the line can fall up to
			// nodecount-1 short.
			int singlespacerange = space / nodecount;

			for (int i = 0; i < nodecount; i++)
			{
				// expandFirstCharBy reports how much it actually applied. k tracks what is left
				// over.
				k -= pcdws[i].expandFirstCharBy(singlespacerange);
			}
		}
		else
		{
			ExtendedList<object> lines_to_align = new ExtendedList<object>();

			// When there are no word-break nodes, the space goes before every node except the
			// first non-marker one.
			bool skipfirst = true;
            foreach (FInlineLevelNode fln in Line)
			{
				if (fln is InlineMarker)
				{
					continue;
				}
				if (skipfirst) //Ignore the bullets. FOChar codepoints dealt with above
				{
					skipfirst = false;
					continue;
				}
				lines_to_align.push_back(fln);
			}
			if (lines_to_align.size() > 0)
			{
				int singlespacerange = k / lines_to_align.size();
                foreach (FInlineLevelNode fln in lines_to_align)
				{
					fln.space_before += singlespacerange;
				}
			}
		}
	}

    /// <summary>
    /// Set the alignment for any leader to the end
    /// </summary>
    /// <param name="rc"></param>
    /// <param name="width_to_align_in"></param>
    /// <param name="line"></param>
    public void expandLeaderAndSetAlignmentOffset_Right(FRenderingContext rc, int width_to_align_in, FFOLine line) //fo_block regions box right, top
	{
		if (line == null)
		{
			return;
		}
		line.deleteTrailingSpaces()
	    .deleteTrailingSpacesInsideLastEndOfInlineMarker();
		int space = line.GetSpaceOnLine();
		if (space <= 0)
		{
			return;
		}
		if (line.empty())
		{
			return;
		}
		FInlineLevelNode fln = line.getAt(0);
		// Fills in the font size and font when they are missing, before alignment.
		if (fln.FontSize < 0.00001 || fln.Fonts.MainFontHandle == 0)
		{
			AbstractInlinePlacer.updateFontSize(rc, fln);
		}
		// Both directions use the same offset.
		if (line.getLeftToRight())
		{
			line.setAlignmentOffset(space);
		}
		else
		{
			line.setAlignmentOffset(space);
		}
	}

    /// <summary>
    /// Check whether the inline start and end markers on the line are unbalanced
    /// </summary>
    /// <param name="line"></param>
    /// <returns></returns>
    bool getTrailingSpacesAreInsideAnInline(FFOLine line)
	{
		if (line == null || line.empty())
		{
			return false;
		}
		// Start and continuation markers add one, end markers take one away. Any result other than
		// zero means the line ends inside an open inline.
		int depth = 0;
        foreach (FInlineLevelNode fln in line)
		{
			if (fln is InlineStartMarker || fln is InlineContinuationMarker)
			{
				depth++;
			}
			else if (fln is InlineEndMarker)
			{
				depth--;
			}
		}
		return depth != 0;
	}

    /// <summary>
    /// Trim the line based on the alignment settings
    /// </summary>
    /// <param name="rc"></param>
    /// <param name="line"></param>
    public void trimBasedOnAlignment_Right(FRenderingContext rc, FFOLine line)
	{
		if (line == null || line.empty())
			return;
		//if it looks like a leader needs the trailing space,
        if (getTrailingSpacesAreInsideAnInline(line))
            return;
        line.deleteTrailingSpaces().deleteTrailingSpacesInsideLastEndOfInlineMarker();
	}
	
    /// <summary>
    /// Trim the line based on the alignment settings
    /// </summary>
    /// <param name="rc"></param>
    /// <param name="line"></param>
    public void trimBasedOnAlignment_Left(FRenderingContext rc, FFOLine line)
	{
		if (line == null || line.empty())
			return;
        //if it looks like a leader needs the trailing space,
        if (getTrailingSpacesAreInsideAnInline(line))
            return;
		line.deleteTrailingSpaces().deleteTrailingSpacesInsideLastEndOfInlineMarker();
	}

    /// <summary>
    /// Trim the line based on the alignment settings
    /// </summary>
    /// <param name="rc"></param>
    /// <param name="line"></param>
    public void trimBasedOnAlignment_Center(FRenderingContext rc, FFOLine line)
	{
		if (line == null || line.empty())
			return;
        //if it looks like a leader needs the trailing space,
        if (getTrailingSpacesAreInsideAnInline(line))
            return;
        line.deleteLeadingSpace().deleteTrailingSpaces().deleteTrailingSpacesInsideLastEndOfInlineMarker();
	}
	
    /// <summary>
    /// Trim the line based on the alignment settings
    /// </summary>
    /// <param name="rc"></param>
    /// <param name="line"></param>
    public void trimBasedOnAlignment_Justify(FRenderingContext rc, FFOLine line)
	{
		if (line == null || line.empty())
			return;
		//if it looks like a leader needs the trailing space,
        if (getTrailingSpacesAreInsideAnInline(line))
            return;
		line.deleteTrailingSpaces().deleteTrailingSpacesInsideLastEndOfInlineMarker().deleteLeadingSpace();
    }

    /// <summary>
    /// Move the line so that it is centered
    /// </summary>
    /// <param name="rc"></param>
    /// <param name="width_to_align_in"></param>
    /// <param name="line"></param>
    public void ExpandLeaderAndSetAlignmentOffset_Center(FRenderingContext rc, int width_to_align_in, FFOLine line)
	{
		if (line.empty())
		{
			return;
		}
		line.deleteLeadingSpace().deleteTrailingSpaces().deleteTrailingSpacesInsideLastEndOfInlineMarker();
		// Checks for an empty line again, because trimming can remove every node.
		if (line.empty())
		{
			return;
		}
		int space = line.GetSpaceOnLine();
		// Half the free space goes on each side. For odd values the result is rounded toward zero.
		line.setAlignmentOffset(space / 2);
	}

}
