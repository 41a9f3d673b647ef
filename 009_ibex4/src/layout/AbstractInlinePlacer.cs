/*
 * Places inline-level nodes (text, whitespace, leaders, markers) one at a time onto the lines of
 * their block, making new lines when needed. PlaceNormally hands each node to PlaceOneWord, whose
 * attempt loop gets or makes the block's active line, activates border edges, resolves spacing,
 * measures the node and then places it. If the node does not fit, the loop tries shrinking,
 * compression, float-anchor handling, no-wrap policies, a fresh line or a split. MakeNewLine lays
 * out the previous line, uses a keep-cost matrix to pull its bound trailing words off, and
 * re-places them on the new line. The two float fields are written by MakeNewLine and read later
 * by the float-anchor step.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.logical;
using ibex4.properties;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.layout;

abstract class AbstractInlinePlacer : Placer
{
    /// <summary>
    /// Float that last set the largest start-side encroachment in MakeNewLine. It is an instance
    /// field, so it keeps its value from an earlier line until another float replaces it.
    /// </summary>
    private FOFloatBase _left_side_float;
    /// <summary>
    /// Last right-side float that overlapped a newly made line. The float-anchor step of
    /// PlaceOneWordImpl reads it only when the start side was not handled.
    /// </summary>
    private FOFloatBase _right_side_float;

    /// <summary>
    /// Strategy that decides whitespace suppression, line termination, shrinking and float-anchor
    /// handling. applySpaceStartAndEnd checks it for null, but PlaceOneWordImpl calls it without a
    /// check.
    /// </summary>
    protected PlacerBehaviour behaviour;
    public AbstractInlinePlacer(PlacerBehaviour thebehaviour)
    {
        behaviour = thebehaviour;
    }

    /// <summary>
    /// When this returns true, an overflowing word on an empty line leaves the attempt loop and
    /// goes to splitWord. With the default false, such a word is placed whole.
    /// </summary>
    public virtual bool getWordCanBeSplit()
    {
        return false;
    }

    /// <summary>
    /// Hook that runs with no effect by default. It is called after dynamic content is refreshed
    /// and before fonts are assigned and width is measured, so a transform here changes the
    /// measured width.
    /// </summary>
    protected virtual void applyTextTransform(AreaStack stack, FInlineLevelNode word)
    {
    }

    /*
       * Most elements may have a space-start and a space-end property, 
       * "except where the border is specifed by the element in question".
       */
    private void applySpaceStart(FInlineLevelNode dest, ObjectWithAttributes source)
    {
        // Only an explicitly set space-start counts, not an inherited one. Its minimum becomes the
        // raw start space. The retain flag is set only when that minimum is nonzero and
        // conditionality is "retain", so a zero space never forces retention.
        if (source.GetHasPropertyNotInherited(Ids.SPACE_START))
        {
            dest.inline_raw_space_start = source.get(Ids.SPACE_START)
                .get(Ids.MINIMUM).getMps(source);
            if (dest.inline_raw_space_start != 0)
            {
                Property conditionality = ((ibex4.properties.generated.SpaceStartProperty)
                    source.get(Ids.SPACE_START)).get(Ids.CONDITIONALITY);
                if ("retain".Equals(conditionality.getSpecifiedWithUnits()))
                {
                    dest.inline_retain_space_start = true;
                }
            }
        }
        else if (source.GetHasPropertyNotInherited(Ids.SPACE_AFTER))
        {
            // The space-after fallback takes the property's value directly and is always marked
            // retained, whatever its size.
            dest.inline_raw_space_start = source.get(Ids.SPACE_AFTER).getMps(source);
            dest.inline_retain_space_start = true;
        }
    }

    private void applySpaceEndFromPrevWord(FInlineLevelNode dest, ObjectWithAttributes prev)
    {
        // Reads the space-end of prev, or its space-before as a fallback, but stores the result in
        // the start-side fields of dest. The gap between the two nodes is therefore carried by the
        // following node. Each call overwrites inline_raw_space_start.
        if (prev.GetHasPropertyNotInherited(Ids.SPACE_END))
        {
            dest.inline_raw_space_start = prev.get(Ids.SPACE_END)
                .get(Ids.MINIMUM).getMps(prev);
            if (dest.inline_raw_space_start != 0)
            {
                Property conditionality = ((ibex4.properties.generated.SpaceEndProperty)
                    prev.get(Ids.SPACE_END)).get(Ids.CONDITIONALITY);
                if ("retain".Equals(conditionality.getSpecifiedWithUnits()))
                {
                    dest.inline_retain_space_start = true;
                }
            }
        }
        else if (prev.GetHasPropertyNotInherited(Ids.SPACE_BEFORE))
        {
            dest.inline_raw_space_start = prev.get(Ids.SPACE_BEFORE).getMps(prev);
            dest.inline_retain_space_start = true;
        }
    }

    protected virtual void applySpaceStartAndEnd(FInlineLevelNode word, FInlineLevelNode prev)
    {
        // The steps run in a fixed order and each one overwrites the same field, so the last
        // applicable source wins. The order is: the word's own space-start, the space-start of
        // inlines whose leading edges are active, prev's own space-end, and then the space-end of
        // inlines that close after prev.
        if (behaviour != null && word != null && behaviour.getElementCanHaveSpaceStartAndEnd())
        {
            applySpaceStart(word, word);
        }

        if (word != null)
        {
            foreach (Edge leading_edge in word.leading_edges)
            {
                if (leading_edge.activated)
                {
                    applySpaceStart(word, leading_edge.inline);
                }
            }
        }

        // Spacing from the previous node is only considered when there is one, so the first node
        // on a line takes start-side spacing only.
        if (prev != null)
        {
            if (behaviour != null && word != null && behaviour.getElementCanHaveSpaceStartAndEnd())
            {
                applySpaceEndFromPrevWord(word, prev);
            }

            foreach (Edge trailing_edge in prev.trailing_edges)
            {
                if (trailing_edge.activated)
                {
                    bool found = false;
                    if (word != null)
                    {
                        foreach (Edge word_trailing_edge in word.trailing_edges)
                        {
                            // When the same inline also has an active trailing edge on the new
                            // word, it has not ended between the two nodes, so its space-end is
                            // not applied here.
                            if (word_trailing_edge.activated && (word_trailing_edge.inline == trailing_edge.inline))
                            {
                                found = true;
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        applySpaceEndFromPrevWord(word, trailing_edge.inline);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Default shrinking changes nothing and returns the proposed width. PlaceOneWordImpl calls it
    /// only when the word overflows and the behaviour allows shrinking.
    /// </summary>
    protected virtual int shrink(AreaStack stack, int widthSoFar, int proposedWidth, int lineWidth,
        FFOLine currentLine, FInlineLevelNode leader)
    {
        return proposedWidth;
    }


    protected EWrap getNoWrap(AreaStack stack, FOBlock block)
    {
        EWrap noWrap = EWrap.wrap; // this is the normal situation
        // With wrap-option "no-wrap", the overflow value chooses the policy. "visible" and
        // "scroll" force the word onto the line. "hidden" and "auto" truncate text to the room
        // left. "error-if-overflow" logs and drops the word. Any other overflow value, and any
        // wrap-option other than no-wrap, keeps normal wrapping.
        if ("no-wrap".Equals(block.get(Ids.WRAP_OPTION).getString(block)))
        {
            string overflow = block.get(Ids.OVERFLOW).getString(block);
            if ("visible".Equals(overflow))
            {
                noWrap = EWrap.no_wrap_visible;
            }
            else if ("scroll".Equals(overflow))
            {
                noWrap = EWrap.no_wrap_visible;
            }
            else if ("hidden".Equals(overflow))
            {
                noWrap = EWrap.no_wrap_discard;
            }
            else if ("auto".Equals(overflow))
            {
                noWrap = EWrap.no_wrap_discard;
            }
            else if ("error-if-overflow".Equals(overflow))
            {
                noWrap = EWrap.no_wrap_error;
            }
        }

        return noWrap;
    }

    protected void calculateWidth(FRenderingContext rc, FInlineLevelNode word)
    {
        word.calculateWidth(rc, null); /* sets width of box */
    }

    protected void updateDynamicContent(FRenderingContext rc, FInlineLevelNode word)
    {
        // Dynamic content is refreshed before fonts and width are computed, so the measured width
        // matches the content that will be shown.
        if (word.getHasDynamicContent())
        {
            word.UpdateDynamicContent(rc);
        }
    }

    private int[] getCostMatrix(FFOLine line, FInlineLevelNode new_word)
    {
        // A null or empty line yields an empty array, and callers then find no split point.
        if (line == null || line.size() == 0)
        {
            return new int[0];
        }

        int wordCount = line.size();
        int[] costMatrix = new int[wordCount];
        int maxValue = 0;
        for (int i = 0; i < wordCount; i++)
        {
            FInlineLevelNode word = line.getAt(i);
            // For the last word on the line, the following word is the word about to be placed.
            // Each entry therefore prices a break after index i, including the break between the
            // line and the new word.
            FInlineLevelNode nextWord = (i + 1) < line.size() ? line.getAt(i + 1) : new_word;
            // This reads 0 in practice, because entries are only ever written at their own index,
            // so the cost starts from the keep strengths below.
            int cost = costMatrix[i];
            if (word != null)
            {
                cost = Math.Max(cost, word.getKeepWithNextStrengthWithinLine());
            }

            if (nextWord != null)
            {
                cost = Math.Max(cost, nextWord.getKeepWithPrevStrengthWithinLine());
            }

            int fillLo = i;
            int fillHi = i;

            // The inner loop only examines j = i, because both branches break. fillHi therefore
            // stays at i and only costMatrix[i] is written. The loop checks whether a
            // natural-language keep binds this non-whitespace word to the next non-whitespace word
            // whose sequence number is exactly one higher.
            if (word != null && nextWord != null && !word.getIsWhitespace())
            {
                FInlineLevelNode fiNextWord = null;
                for (int j = i; j < line.size(); j++)
                {
                    if ((j + 1) < line.size())
                    {
                        fiNextWord = line.getAt(j + 1);
                    }
                    else
                    {
                        fiNextWord = new_word;
                    }

                    if (word.getNaturalLanguageBreaksKeepWithNext()
                        && fiNextWord.getNaturalLanguageBreaksKeepWithPrev()
                        && !fiNextWord.getIsWhitespace() && (fiNextWord.sequence_number_ignoring_inline_markers ==
                                                             (word.sequence_number_ignoring_inline_markers + 1)))
                    {
                        // Example: if word B has keep-with-next 0, new word C has keep-with-prev
                        // 0, and B and C are bound by natural-language breaks with consecutive
                        // sequence numbers, the break after B costs at least 4999.
                        cost = Math.Max(cost, 4999);
                        fillHi = j;
                        break;
                    }
                    else
                    {
                        break;
                    }
                }
            }


            for (int k = fillLo; k <= fillHi && k < costMatrix.Length; k++)
            {
                costMatrix[k] = cost;
            }

            maxValue = Math.Max(maxValue, cost);
        }

        return costMatrix;
    }

    private ExtendedList<Object> getPendingWordsFromEndOfPreviousLine(FFOLine last_line, FInlineLevelNode newWord)
    {
        ExtendedList<Object> result = null;
        int wordCount = last_line.size();
        if (wordCount > 0)
        {
            // The split point is the cheapest break. The comparison uses <=, so among equal costs
            // the latest index wins. Example: costs [0, 0, 4999] give a split after index 1, and
            // only the word at index 2 moves. Costs [5, 5] give the last index, so an empty list
            // is returned and the line is unchanged.
            int[] costMatrix = getCostMatrix(last_line, newWord);
            int maxValue = 0;
            for (int i = 0; i < costMatrix.Length; i++)
            {
                maxValue = Math.Max(maxValue, costMatrix[i]);
            }

            // When every break is free there is nothing to carry over, and null is returned
            // without touching the line.
            if (maxValue == 0)
            {
                return result;
            }

            int bestCost = maxValue;
            int wordForSplit = 0;
            for (int i = 0; i < costMatrix.Length; i++)
            {
                if (costMatrix[i] <= bestCost)
                {
                    bestCost = costMatrix[i];
                    wordForSplit = i;
                }
            }

            result = new ExtendedList<Object>();
            // Words after the split point are collected in order. truncate then keeps indices 0 to
            // wordForSplit on the old line, so each word is on exactly one line.
            for (int i = wordForSplit + 1; i < wordCount; i++)
            {
                result.push_back(last_line.getAt(i));
            }

            last_line.truncate(wordForSplit + 1);
        }

        return result;
    }

    protected FFOLine MakeNewLine(FRenderingContext rc, FOBlock block, AreaStack stack, FInlineLevelNode NewWord,
        int CurrentColumnNumberZeroBased)
    {
        ExtendedList<Object> undone_words = null;
        if (block.getFormattedLinesAndBlocksCount() > 0)
        {
            IFormattedLineOrBlock last_object_in_block = block.getLastFormattedElement();
            block.getFirstFormattedElement();
            /* This will be used during the wordwrap analysis */
            if (last_object_in_block is FFOLine last_line)
            {
                // Only a previous line that ends in flow, not at a block-level node, is finished
                // here. A line ended by a linefeed keeps all its words, because a forced break is
                // never moved.
                if (!last_line.TerminatedByBlockLevelNode)
                {
                    if (!last_line.GetTerminatedByLineFeed())
                    {
                        undone_words = getPendingWordsFromEndOfPreviousLine(last_line, NewWord);
                    }
                    // Spacing out can change the line's block-progression size. The old allocation
                    // is taken out of the block's running total before the change, and the new one
                    // is added after it, so the total stays consistent.
                    block.cumulative_block_progression_dimension -= last_line.allocation_block_progression_dimension;
                    last_line.SpaceoutAndCheckOverflow(rc, ESituation.Normal);
                    block.cumulative_block_progression_dimension += last_line.allocation_block_progression_dimension;
                }
            }
        }

        FFOLine result = new FFOLine(rc);
        result.setParent(block);
        result.z_index = block.z_index;
        // last-line-end-indent is stored for the block's last line; text-indent is only
        // applied to the block's first line.
        int textStartIndent = block.get(Ids.LAST_LINE_END_INDENT).getMps(block);
        result.setBlockLastLineEndIndent(textStartIndent);

        // Text-indent applies only when the block has no formatted content yet. It is zeroed for
        // trailing parts of a split block, so a continued paragraph is not indented again.
        if (block.getFormattedLinesAndBlocksCount() == 0)
        {
            int temp = block.get(Ids.TEXT_INDENT).getMps(block);
            if (block.getHasBeenSplit() && !block.getIsLeadingPart())
            {
                temp = 0;
            }

            result.setTextIndent(temp);
        }

        result.content_offset_left_edge = result.getTextIndent();

        result.RecalcContentIPD();
        // The new line starts vertically at the block's running block-progression total, that is,
        // just below everything formatted so far.
        result.allocation_offset_top_edge = block.cumulative_block_progression_dimension;
        result.content_offset_top_edge = 0;

        result.start_encroachment = 0;
        result.end_encroachment = 0;
        result.allocation_offset_left_edge = 0;

        if (rc.getFloatsUsed())
        {
            // may need to recalculate width of line if it has
            // a float overlapping it vertically, or if any of
            // the parents do.
            // so we need to push the line on to the parent
            // stack and recalc if there are any floats.
            if (stack.peek() is FFOLine)
            {
                stack.pop();
            }

            stack.push(result);
            // Only floats that are descendents of this ref area need be
            // considered. Any
            // floats outside this ref area will be dealt with by
            // the enclosing area.
            ExtendedList<Object> floats = stack.getReferenceArea().getFloatsDescendantFromThisRefArea();
            if (!ExtendedList<Object>.empty(floats))
            {
                foreach (FOFloatBase floater in floats)
                {
                    if (result.getOverlapsVertically(stack, floater))
                    {
                        bool floatIsEffectivelyRight = floater.getIsEffectivelyRight(rc);
                        if (floater.getIsEffectivelyLeft(rc))
                        {
                            // The left float's right edge minus the line's left offset, both
                            // relative to the reference area. Example: a float at offset 0 with
                            // width 100000 and a line at offset 20000 give 80000. Only the largest
                            // such value is kept, together with its float.
                            int leftEncroachment = floater.getCumulativeOffsetFromReferenceAreaH(stack) +
                                                   floater.allocation_ipd -
                                                   result.getCumulativeOffsetFromReferenceAreaH(stack);
                            if (leftEncroachment > result.start_encroachment)
                            {
                                result.start_encroachment = leftEncroachment;
                                _left_side_float = floater;
                            }

                            result.RecalcContentIPD();
                        }
                        else if (floatIsEffectivelyRight)
                        {
                            // The end side takes the widest overlapping right float's full
                            // allocation width. The last right float seen is recorded even when it
                            // is not the widest.
                            result.end_encroachment
                                = Math.Max(result.end_encroachment, floater.allocation_ipd);
                            _right_side_float = floater;
                            result.RecalcContentIPD();
                        }
                    }
                }
            }

            // Removes the temporary push of the new line. A line popped earlier is not restored,
            // which leaves the stack without a line on top.
            stack.pop();
        }

        // The line's width is set to the block's content width only after the encroachments are
        // known, and then the content width is recalculated from them.
        result.allocation_ipd = block.content_ipd;
        result.RecalcContentIPD();
        /* Placer must add to list of lines in block */
        if (block.getFormattedLinesAndBlocksCount() > 0)
        {
            block.setActiveLine(result);

            if (!ExtendedList<Object>.empty(undone_words))
            {
                stack.push(result);
                FInlineLevelNode prevDonearea = null;
                // Each carried word gets its own placer and a fresh spacing object. The previous
                // carried word is passed along so inter-word spacing can be resolved. This calls
                // PlaceNormally again, so a carried word that does not fit can itself start
                // another line.
                foreach (FInlineLevelNode donearea in undone_words)
                {
                    Placer inline_placer = InlinePlacerFactory.make(donearea);
                    if (inline_placer != null)
                    {
                        Spacing localSpacing = new Spacing(false);
                        inline_placer.PlaceNormally(rc, stack, localSpacing, prevDonearea, donearea,
                            CurrentColumnNumberZeroBased);
                    }

                    prevDonearea = donearea; // for applying automatic space between words
                }

                if (stack.peek() is FFOLine)
                {
                    stack.pop();
                }
            }
        }

        return result;
    }

    private bool getWordsArePendingOnPreviousLine(FRenderingContext rc, FOBlock block, AreaStack stack,
        FInlineLevelNode newWord)
    {
        if (block == null || block.getFormattedLinesAndBlocksCount() < 1)
        {
            return false;
        }

        IFormattedLineOrBlock lastFormattedObject = block.getLastFormattedElement();
        if (!(lastFormattedObject is FFOLine))
        {
            return false;
        }

        /*
           * Valid words MAY have been appended to the last line which can be
           * placed at the beginning of the new line, so we need to decide
           * whether this is indicated.
           */
        FFOLine last_line = (FFOLine)lastFormattedObject;
        // A line ended by a block-level node or by a linefeed never gives words up, matching
        // MakeNewLine.
        if (last_line.TerminatedByBlockLevelNode || last_line.GetTerminatedByLineFeed())
        {
            return false;
        }

        int wordCount = last_line.size();
        if (wordCount > 0)
        {
            int[] costMatrix = getCostMatrix(last_line, newWord);
            int maxValue = 0;
            for (int i = 0; i < costMatrix.Length; i++)
            {
                maxValue = Math.Max(maxValue, costMatrix[i]);
                // Stopping at 9999 only shortens the scan for the maximum. The split search below
                // still looks at every entry.
                if (maxValue >= 9999)
                {
                    break;
                }
            }

            if (maxValue == 0)
            {
                return false;
            }

            int bestCost = maxValue;
            int wordForSplit = 0;
            for (int i = 0; i < costMatrix.Length; i++)
            {
                if (costMatrix[i] <= bestCost)
                {
                    bestCost = costMatrix[i];
                    wordForSplit = i;
                }
            }

            // The analysis matches getPendingWordsFromEndOfPreviousLine but leaves the line
            // untouched. It reports true only when at least one word after the split point would
            // move to a new line.
            if ((wordForSplit + 1) < wordCount)
            {
                return true;
            }
        }

        return false;
    }


    protected virtual FInlineLevelNode splitWord(FRenderingContext rc,
        AreaStack stack, FFOLine currentLine, FInlineLevelNode abs, int room)
    {
        // By default there is no split. PlaceOneWordImpl treats null as "place the word whole".
        return null;
    }

    public static void AssignFontHandles(FRenderingContext rc, FInlineLevelNode node)
    {
        // a font's handle is a small integer that uniquely identifies 
        // a specific font. Fonts.MainFontHandle is one of them and a
        // FIP's Fonts.SecondaryFontHandle is a list of them.

        // GetFontHandlesFromFactory returns a complete set from 0 ... N entries
        // where 0 is the main font and 1 ... N entries are for the secondary fonts.
        List<int> result = rc.GetFontHandlesFromFactory(node);
        // The factory list holds the main font at index 0 and the secondary fonts after it.
        // GetRange(1, Count - 1) needs at least one entry, and a single entry leaves the secondary
        // list empty.
        node.Fonts.bInitialised = true;
        node.Fonts.MainFontHandle = result[0];
        node.Fonts.SecondaryFontHandles = result.GetRange(1, result.Count - 1);
    }

    public static void updateFontSize(FRenderingContext rc, FInlineLevelNode node)
    {
        // The font size is re-read in points on every attempt, and font handles are reassigned
        // after it, before the node is measured.
        Property size = node.get(Ids.FONT_SIZE);

        node.FontSize = size.getPts(node);

        AssignFontHandles(rc, node);
    }

    protected int getLineWidthAvailable(FFOLine current_line)
    {
        return current_line.getWidthForWords();
    }

    /***************************************************************************
     * Place one word (either whitespace or not) on to a line.
     *
     * @param rc RenderingContext structure for renderer
     * @param containerBlock block containing line
     * @param word data for word, either text or leader type
     * @param CurrentColumnNumberZeroBased column number if known (always known on fragments on source)
     * @param stack Area stack right at this moment, giving full information + for beforewalk
     * @return null or tail for word split
    **************************************************************************/

    protected FInlineLevelNode PlaceOneWord(FRenderingContext rc, AreaStack stack, FOBlock containerBlock,
        FInlineLevelNode word, int CurrentColumnNumberZeroBased)
    {
        // PlaceOneWordImpl usually leaves the current line on top of the stack. Popping it here
        // means callers never see a line pushed by placement.
        FInlineLevelNode result = PlaceOneWordImpl(rc, stack, containerBlock, word, CurrentColumnNumberZeroBased);

        if (stack.peek() is FFOLine)
        {
            stack.pop();
        }

        return result;
    }

    public override FInlineLevelNode PlaceNormally(FRenderingContext rc, AreaStack stack, Spacing spacing,
        BlockOrInlineLevelNode prevAreaForSpacing,
        BlockOrInlineLevelNode node, int CurrentColumnNumberZeroBased)
    {
        // Neither the spacing argument nor prevAreaForSpacing is used here; the previous node is
        // taken from the current line instead. The cast assumes every node given to an inline
        // placer is inline-level.
        FOBlock block = stack.getBlockNotWrapper();
        FInlineLevelNode fi_word = (FInlineLevelNode)node;

        FInlineLevelNode remainder = PlaceOneWord(rc, stack, block, fi_word, CurrentColumnNumberZeroBased);

        return remainder;
    }

    private int trySpaceCompression(FRenderingContext rc, FFOLine current_line, FInlineLevelNode word,
        int proposed_width, int line_width_available)
    {
        /*
           * Compress whitespace if allowed by the setting
           */

        if (rc.Settings.PermitSpaceCompression && !word.getIsWhitespace())
        {
            int maxSpaceCanBeRemoved = current_line.getSpaceWeCouldReduceLineBy(rc, word);
            int amountByWhichLineIsOvercrowded = proposed_width - line_width_available;
            if (amountByWhichLineIsOvercrowded <= maxSpaceCanBeRemoved)
            {
                current_line.reduce(amountByWhichLineIsOvercrowded);
                proposed_width -= amountByWhichLineIsOvercrowded;
            }
        }

        return proposed_width;
    }

    private int tryPeriodCompression(FRenderingContext rc, FFOLine current_line, FInlineLevelNode word,
        int proposed_width, int line_width_available, EWrap noWrap)
    {
        /*
           * Compress periods if allowed and wrap option is wrap
           */
        if (rc.Settings.PermitSpaceCompressionOfPeriods && EWrap.wrap == noWrap &&
            word.getTryAndForceOntoLine())
        {
            int maxSpaceCanBeRemoved = current_line.getSpaceWeCouldReduceLineBy(rc, word);
            int amountByWhichLineIsOvercrowded = proposed_width - line_width_available;
            if (amountByWhichLineIsOvercrowded <= maxSpaceCanBeRemoved)
            {
                current_line.reduce(amountByWhichLineIsOvercrowded);
                proposed_width -= amountByWhichLineIsOvercrowded;
            }
        }

        return proposed_width;
    }

    private FInlineLevelNode PlaceOneWordImpl(FRenderingContext rc, AreaStack stack, FOBlock containing_block,
        FInlineLevelNode word, int CurrentColumnNumberZeroBased)
    {
        if (word == null)
        {
            return null;
        }

        // The ultimate ancestor block in which this line is to be placed.
        FOBlock wanted_block = stack.getBlockNotWrapper();
        if (wanted_block == null)
        {
            return null;
        }

        // Line-creation triggers are not measured. Each one is queued on the active line's
        // place-if-empty list and marked suppressed. A line is created and registered for it if
        // the block has none, and nothing is ever returned for splitting.
        if (word is LineCreationTrigger)
        {
            FFOLine ln = wanted_block.getActiveLine();
            if (ln == null)
            {
                ln = MakeNewLine(rc, wanted_block, stack, word, CurrentColumnNumberZeroBased);
                ln.place_if_empty_list.push_back(word);
                word.suppressed = true;
                if (ln.getParent() is FOBlock)
                {
                    ((FOBlock)ln.getParent()).push_back_formatted_element(ln);
                }

                wanted_block.setActiveLine(ln);
            }
            else
            {
                ln.place_if_empty_list.push_back(word);
            }

            return null;
        }

        // One iteration per line tried. Starting at -1 makes the first attempt 0, so the attempt
        // cap below lets the loop move to fresh lines a few times before giving up.
        int attemptN = -1;
        FFOLine current_line;
        int line_width_available;
        /* One attempt per line that is made */
        /* Two attempts at least required to access second line */
        while (true)
        {
            attemptN++;
            BlockOrInlineLevelNode stackPeekObject = (BlockOrInlineLevelNode)stack.peek();
            current_line = wanted_block.getActiveLine();

            if (current_line != null)
            {
                // A line that makes no marks so far may not need to become real for this word. The
                // behaviour can drop the word, for example whitespace, instead of committing it to
                // the line.
                if (current_line.getMakesNoMarks())
                {
                    /* Overall markup decoration must go on an actual line */
                    if (behaviour.getWhitespaceTreatmentPreventsCreationOfNewLine(containing_block, word))
                    {
                        return null;
                    }
                }
            }
            else if (!getWordsArePendingOnPreviousLine(rc, wanted_block, stack, word))
            {
                if (behaviour.getWhitespaceTreatmentPreventsCreationOfNewLine(wanted_block, word))
                {
                    return null;
                }
            }

            /* If this causes a new line to be created then the new line */
            /* becomes the current_line.                                 */

            if (current_line == null)
            {
                // A newly made line is registered with its parent block and made active, and it
                // replaces any line on top of the stack.
                current_line = MakeNewLine(rc, wanted_block, stack, word, CurrentColumnNumberZeroBased);

                if (stack.peek() is FFOLine)
                {
                    stack.pop();
                }

                stack.push(current_line);

                if (current_line.getParent() is FOBlock)
                {
                    ((FOBlock)current_line.getParent()).push_back_formatted_element(current_line);
                }

                wanted_block.setActiveLine(current_line);
            }

            // Keeps the invariant that the current line is on top of the stack, because edge
            // activation, spacing and width checks below measure against it.
            stackPeekObject = (BlockOrInlineLevelNode)stack.peek();
            if (stackPeekObject is FFOLine)
            {
                if (stackPeekObject != current_line)
                {
                    stack.pop();
                    stack.push(current_line);
                }
            }
            else
            {
                stack.push(current_line);
            }

            // A line-terminating node is placed here without measuring. Clearing the active line
            // forces the next node onto a new line.
            if (behaviour.getTerminatesLine())
            {
                /* We must place here because we have the active line handy */

                current_line.push_back_suppressing(containing_block, word);
                wanted_block.setActiveLine(null);
                return null;
            }

            // Edges are activated before spacing is applied, because applySpaceStartAndEnd only
            // uses edges whose activated flag is set.
            activateLeadingEdges(rc, stack, containing_block, current_line, word);
            activateTrailingEdges(rc, stack, containing_block, current_line, word);
            FInlineLevelNode last = current_line.last();
            /* Last can be an ignorable inline marker */
            applySpaceStartAndEnd(word, last);

            updateDynamicContent(rc, word);
            applyTextTransform(stack, word);
            updateFontSize(rc, word);

            // Text gets a font per letter and its characters translated before measuring, because
            // width depends on both.
            if (word is FPCDATA)
            {
                FPCDATA pcd = (FPCDATA)word;
                pcd.AssignFontToEachLetter(rc);
                pcd.translateUnicodeCharsToAscii(rc);
                calculateWidth(rc, word);
            }
            else
            {
                calculateWidth(rc, word);
            }

            int proposed_left_space = word.inline_raw_space_start;
            int proposed_line_space = 0;
            FInlineLevelNode prev_of = current_line.last();

            if (prev_of != null)
            {
                proposed_line_space = prev_of.inline_raw_space_end;
            }

            int widthSoFar = current_line.GetSumOfWords();
            widthSoFar += current_line.getSumOfActiveEdges();
            widthSoFar += word.getSumOfActiveEdges();
            // Space is resolved only when this word has a raw start space or the previous node has
            // a raw end space; otherwise space_before is left as it was. widthSoFar == 0 tells the
            // resolver the word is at the start of the line.
            if (proposed_left_space != 0 || (prev_of != null && proposed_line_space != 0))
            {
                SpaceSpecifier specifier = rc.getInlineSpaceResolver2()
                    .resolve(prev_of,
                        word, widthSoFar == 0);
                word.space_before = specifier.getRange().getOptimum();
            }

            if (behaviour.getIsSuppressedByWhiteSpaceCollapse(current_line, word))
            {
                return null;
            }

            /* Test for empty creates * column widths correctly & suppress whitespaces */
            if (!current_line.empty() && behaviour.getSuppressSpacesIfWithinRightMarginOfPreceedingWord(
                    current_line, word))
            {
                return null;
            }

            int proposed_width = widthSoFar + word.allocation_ipd + word.space_before;

            line_width_available = getLineWidthAvailable(current_line);
            if (proposed_width > line_width_available && behaviour.getShouldTryShrinkingWidth())
            {
                // The word is cast to FOLeader, so this path is only reached for behaviours that
                // allow shrinking leaders.
                proposed_width = shrink(stack, widthSoFar, proposed_width, line_width_available,
                    current_line, (FOLeader)word);
            }

            FOBlock containing_block_of_line = (FOBlock)current_line.getContainingBlockLevelNode();
            EWrap noWrap = getNoWrap(stack, containing_block_of_line);

            if (proposed_width > line_width_available)
            {
                proposed_width = trySpaceCompression(rc, current_line, word, proposed_width, line_width_available);

                proposed_width = tryPeriodCompression(rc, current_line, word, proposed_width, line_width_available, noWrap);
            }

            if (proposed_width > line_width_available)
            {
                int positiveTextStartIndentUnaccountedFor = containing_block_of_line.get(Ids.TEXT_INDENT)
                    .getMps(containing_block_of_line);

                if (positiveTextStartIndentUnaccountedFor <= 0 &&
                    proposed_width <= line_width_available + positiveTextStartIndentUnaccountedFor)
                {
                    // A negative indent will get sorted out by the formatting part some time later
                    // Word included with remainder or on line whether it fits or not
                    current_line.push_back_suppressing(containing_block, word);
                    return null;
                }
            }

            // The word fits, possibly after shrinking or compression, so it is appended and
            // placement ends.
            if (proposed_width <= line_width_available)
            {
                /* No-overflow policy, space term is zero anyway */
                current_line.push_back_suppressing(containing_block, word);
                return null;
                /* On line - area dimensions sorted out on line if extra space is available */
            }

            if (behaviour.getPlacingAFloatAnchor())
            {
                // We do not want float anchors to sit under floating right side or
                // straying over the edge of the column.
                if (current_line.start_encroachment > 0 || current_line.end_encroachment > 0)
                {
                    bool encroachmentOverriden = false;
                    if (_left_side_float != null)
                    {
                        IFloatAnchor floatAnchor = _left_side_float.getAnchor();
                        if (floatAnchor != null && !floatAnchor.getIsPlaced())
                        {
                            current_line.start_encroachment = 0;
                            current_line.allocation_ipd += current_line.start_encroachment;
                            current_line.RecalcContentIPD();
                            line_width_available += current_line.start_encroachment;
                            encroachmentOverriden = true;
                        }
                    }

                    if (!encroachmentOverriden && _right_side_float != null)
                    {
                        IFloatAnchor floatAnchor = _right_side_float.getAnchor();
                        if (floatAnchor != null && !floatAnchor.getIsPlaced())
                        {
                            current_line.end_encroachment = 0;
                            current_line.allocation_ipd += current_line.end_encroachment;
                            current_line.RecalcContentIPD();
                            line_width_available += current_line.end_encroachment;
                        }
                    }
                }
            }

            if (proposed_width <= line_width_available)
            {
                current_line.push_back_suppressing(containing_block, word);
                return null;
            }

            // proposed_width > line_width_available


            if (current_line.getParent().content_ipd <= 0)
            {
                current_line.push_back_suppressing(containing_block, word);
                return null;
            }

            // Visible overflow: the word goes onto the line and extends past its end.
            if (EWrap.no_wrap_visible == noWrap)
            {
                current_line.push_back_suppressing(containing_block, word); /* FORCE OVERFLOW */

                return null;
            }

            if (EWrap.no_wrap_discard == noWrap)
            {
                if (word is FPCDATA)
                {
                    // Give the word the amount of room it has available after the linespace he figures on sticking to
                    int roomThroughCurrentWord = line_width_available - widthSoFar - word.space_before;
                    word.truncateToLength(roomThroughCurrentWord);
                    current_line.push_back_suppressing(containing_block, word);
                }

                return null;
            }

            // With error-if-overflow, the word is not placed and only an info message is logged.
            if (EWrap.no_wrap_error == noWrap)
            {
                // Should not be able to cause an overflow, if this option has been chosen
                Logger.getLogger().info("overflow=\"error-if-overflow\", failed to add word to line");
                return null;
            }

            // At least one line has been made, so try again..
            if (attemptN > 2) /* Once you exceed the available space, lose the word! */
            {
                current_line.push_back_suppressing(containing_block, word);
                return null;
            }

            // A non-empty line is closed by clearing the active line. The next iteration then
            // makes a new line, which can also carry bound words from this one.
            if (!current_line.empty())
            {
                /*
                   * There is at least one word on this line already. So
                   * set @current_line to END: so that we can begin the next.
                   */
                wanted_block.setActiveLine(null);
            }
            else
            {
                /* The current line is empty */
                /*
                The only reason the new line should be too small should be because 
                of the space taken by a text-indent or padding-start. Just reset
                the textindent and padding-start to zero and try again. The alternative 
                is to fit it exactly on the column - but may be overprinted.
                */
                if (line_width_available < 0)
                {
                    /* Just output a warning do not throw an exception */
                    Logger.getLogger()
                        .warning(
                            "text-indent on line exceeds available space on line, changing to zero");
                    current_line.setTextIndent(0);
                    current_line.content_block_progression_dimension = current_line.allocation_ipd;
                }
                else if (getWordCanBeSplit())
                {
                    /*
                       * Split the word into two pieces on this line => allocation_bpd
                       * recalculated at later stage.
                       */
                    break;
                }
                else
                {
                    // An unsplittable word that overflows an empty line is placed alone, so it is
                    // never lost.
                    if (current_line.empty())
                    {
                        current_line.push_back_suppressing(containing_block, word);
                        return null;
                    }
                    else /* Start a new line to take this word */
                    {
                        wanted_block.setActiveLine(null);
                    }
                }
            } // The current line is empty
        } // while(true) { }

        /* The remainder .. of word not fitting after splitting until line empties. */
        FInlineLevelNode remainder = null;

        if (word is FPCDATA)
        {
            /* split returns place to continue, with original shortened to terminate */
            remainder = splitWord(rc, stack, current_line, word, line_width_available);

            if (remainder == null || remainder.getLetterCount() == 0 || word.getLetterCount() == 0)
            {
                current_line.push_back_suppressing(containing_block, word);
                return null;
            }
        }

        return remainder;
    }


    private void activateLeadingEdges(FRenderingContext rc, AreaStack stack, FOBlock containerBlock,
        FFOLine current_line, FInlineLevelNode word)
    {
        ExtendedList<Object> leadingEdges = word.getLeadingEdges();
        if (ExtendedList<Object>.empty(leadingEdges))
        {
            return;
        }

        ExtendedList<Object> lastLines = containerBlock.getLastSetOfLines();
        foreach (Edge edge in leadingEdges)
        {
            // Every leading edge starts inactive. It is then activated when its inline begins here
            // for the first time, or on a continuation line when a start marker is needed. An
            // inline already active on the current line stays inactive so its start is not drawn
            // twice.
            edge.activated = false;

            /* See whether we will want to activate these edges */
            bool onCurrentLine = false,
                onPreviousLine = false;

            if (current_line != null && current_line.getContainsActivatedLeadingInline(edge.inline))
            {
                onCurrentLine = true;
            }
            else
            {
                if (!onCurrentLine)
                {
                    // Only the block's last set of lines is searched. An inline started on one of
                    // them, other than the current line, is treated as a continuation.
                    foreach (FFOLine line in lastLines)
                    {
                        if (line != current_line && line.getContainsActivatedLeadingInline(edge.inline))
                        {
                            onPreviousLine = true;
                            break;
                        }
                    }
                }

                bool partInMind = false,
                    firstHalfInMind = false;

                if (current_line == null || current_line.empty())
                {
                    if (onPreviousLine)
                    {
                        partInMind = true;
                    }
                    else
                    {
                        firstHalfInMind = true;
                    }
                }
                else if (!onCurrentLine)
                {
                    if (onPreviousLine)
                    {
                        partInMind = true;
                    }
                    else
                    {
                        firstHalfInMind = true;
                    }
                }

                if (firstHalfInMind)
                {
                    edge.activated = true;
                }
                else if (partInMind)
                {
                    // On a continuation, the start border is kept only if the inline retains it on
                    // split. Otherwise, a marker with background or borders has its left border
                    // set to zero width and no style, using the block's direction, and stays
                    // active so the decoration continues.
                    if (edge.inline.getRetainStartBorderOnSplit())
                    {
                        edge.activated = true;
                    }
                    else if (edge.start_marker.GetHasPropertyNotInherited(Ids.BACKGROUND)
                             || edge.start_marker.GetHasPropertyNotInherited(Ids.BORDER))
                    {
                        edge.start_marker.setBorder_SideWidth(EBorderSide.Left, 0);
                        edge.start_marker.setBorder(EBorderSide.Left, EBorderStyle.None, 0,
                            containerBlock.getRTL());
                        edge.activated = true;
                    }
                    else if (edge.start_marker.getHasAnyBorders())
                    {
                        edge.start_marker.setBorder_SideWidth(EBorderSide.Left, 0);
                        edge.start_marker.setBorder(EBorderSide.Left, EBorderStyle.None, 0,
                            containerBlock.getRTL());
                        edge.activated = true;
                    }
                }

                // Activated start markers have their width recalculated, because a border may just
                // have been cleared and the width feeds the line's active-edge sum.
                if (edge.activated)
                {
                    edge.start_marker.recalculateWidth();
                }
            }
        }
    }

    private void activateTrailingEdges(FRenderingContext rc, AreaStack stack, FOBlock containerBlock,
        FFOLine current_line, FInlineLevelNode word)
    {
        ExtendedList<Object> trailingEdges = word.getTrailingEdges();
        if (ExtendedList<Object>.empty(trailingEdges))
        {
            return;
        }

        ExtendedList<Object> lastLines = containerBlock.getLastSetOfLines();

        // Every trailing edge is activated without conditions, whichever line the word lands on.
        foreach (Edge edge in trailingEdges)
        {
            edge.activated = true;
        }
    }
}
