/*
 * Sizes one formatted line in the block-progression direction and places each inline node
 * vertically within it. stack is the entry point. It first derives the block's font metrics, line
 * height and half leading into the protected fields, then calls the subclass's stackImpl to set
 * the line's allocated height. After that it checks that height against the containing region and
 * finally zeroes lines made only of zero-height elements. getMaxBox is the shared measuring step:
 * it finds each node's extent above and below the dominant baseline, hangs before-edge nodes from
 * the resulting top, records the line's baseline positions and sets each node's top offset.
 * ExpandLeadersThenAlignThenPositionWords is a separate later step that places the line in its
 * block and hands horizontal layout to the line.
 */
using System;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;
using ibex4.constants;
using ibex4.logging;
using ibex4.formattingobjects.inline;
using ibex4.properties.generated;
using ibex4.regions;

namespace ibex4.stackers;

/// <summary>
/// Base for the stackers returned by LineStackerFactory. A subclass supplies stackImpl and inherits
/// the metric setup, the region check and getMaxBox.
/// </summary>
internal abstract class AbstractLineStacker
{
    /// <summary>
    /// These fields are state for the current call. calculateAscenderAndOtherMembers fills them at
    /// the start of stack, and stackImpl and getMaxBox read them, so they always hold the values of
    /// the most recently stacked line.
    /// </summary>
    protected int m_line_height;
    protected int m_half_leading;
    protected ILogicalFont m_block_font;
    protected int m_block_font_size;
    protected int m_block_ascender;
    protected int m_block_descender;
    /// <summary>
    /// Rendering context fixed at construction. It supplies the font lookups and the
    /// DisableNegativeLeading setting used below.
    /// </summary>
    protected readonly FRenderingContext m_rc;

    /// <summary>
    /// Called by stack only after the block metrics are set. It must leave the line's
    /// allocation_block_progression_dimension in place, because stack reads that value straight
    /// afterwards.
    /// </summary>
    public abstract void stackImpl(FOBlock block, FFOLine line);

    protected AbstractLineStacker(FRenderingContext rc)
    {
        m_rc = rc;
    }

    /// <summary>
    /// Runs last in stack. It zeroes the height of a line whose every node is an
    /// AZeroHeightElement, so such a line takes no vertical space.
    /// </summary>
    private void checkFoZeroLineHeight(FFOLine line)
    {
        // Only a line with positive height and at least one node is examined. An empty line, or
        // one already at zero height, is left unchanged.
        if (line.allocation_block_progression_dimension > 0 && !line.empty())
        {
            bool empty = true;
            foreach (object o in line)
            {
                // A single node that is not an AZeroHeightElement is enough to keep the line's
                // height.
                if (!((BlockOrInlineLevelNode)o is AZeroHeightElement))
                {
                    empty = false;
                    break;
                }
            }

            if (empty)
            {
                line.allocation_block_progression_dimension = 0;
                line.content_block_progression_dimension = 0;
            }
        }
    }

    /// <summary>
    /// Must run before stackImpl and getMaxBox, since they read every field set here. It also trims
    /// the line's edge whitespace unless whitespace is fully preserved.
    /// </summary>
    private void calculateAscenderAndOtherMembers(FOBlock block, FFOLine line)
    {
        m_block_font = m_rc.getFontFactory().getFont(block, -1);
        float pts = block.get(Ids.FONT_SIZE).getPts(block);
        // Point size scaled by 1000, so 12pt gives 12000. LineStackerLineHeight later uses this as
        // a minimum content height.
        m_block_font_size = (int)(pts * 1000f);
        m_block_ascender = (int)(m_block_font.getAscender() * pts);
        // The font's descender is multiplied by the point size and negated. A descender reported
        // below the baseline as a negative number becomes a positive depth, comparable with the
        // ascender.
        m_block_descender = (int)(-(m_block_font.getDescender() * pts));
        // Full font box of the block: ascender plus depth below the baseline.
        int i = m_block_ascender + m_block_descender;
        SpaceOptimumProperty lineheight = (SpaceOptimumProperty)((LineHeightProperty)block.get(Ids.LINE_HEIGHT)).get(Ids.OPTIMUM);
        // The line height is taken from the optimum component of the line-height property.
        m_line_height = lineheight.getMps(block);
        // Leading is the gap between the line height and the font box. With 14400 line height and
        // a 9000 + 3000 box it is 2400.
        var l = m_line_height - i;
        // A font box taller than the line height gives negative leading. That value is kept,
        // pulling lines closer together, unless the DisableNegativeLeading setting clamps it to 0.
        l = l < 0 && m_rc.Settings.DisableNegativeLeading ? 0 : l;
        // Integer division truncates toward zero: 2400 gives 1200, and -2001 gives -1000. The full
        // leading is later rebuilt as twice this value, which can differ by one from the original.
        m_half_leading = l / 2;
        // Trimming is skipped only when both whitespace-collapse and whitespace-treatment are
        // preserve.
        if (block.getWhitespaceCollapse() != EWhitespaceCollapse.preserve ||
            block.getWhitespaceTreatment() != EWhitespaceTreatment.preserve)
        {
            line.trimBasedOnAlignment(m_rc);
        }
    }

    public void stack(FRenderingContext rc, FOBlock block, FFOLine line)
    {
        // The order matters: stackImpl depends on the members computed first, and the region check
        // below reads the height that stackImpl sets.
        calculateAscenderAndOtherMembers(block, line);
        stackImpl(block, line);
        ObjectWithAttributes? region = block.getContainingRegion();
        if (region != null)
        {
            int content_progression = region.content_block_progression_dimension;
            // When the block is rotated by a quarter turn relative to its region, its
            // block-progression direction runs along the region's inline axis. The available
            // extent is then the region's inline dimension.
            int degrees = block.getCumulativeRotationDegreesFromRegion();
            if (Math.Abs(degrees) == 90 || Math.Abs(degrees) == 270)
                content_progression = region.content_ipd;
            int line_progression = line.allocation_block_progression_dimension;
            // The line height plus the space-before of the block and of each ancestor is summed,
            // since all of these are stacked above the line's bottom. The walk stops before adding
            // the region itself. The guard caps it at 20 steps so a deep or cyclic parent chain
            // cannot loop forever.
            ObjectWithAttributes? parent_block = block;
            int repeat_guard = 20;
            while (parent_block != null && repeat_guard > 0)
            {
                line_progression += parent_block.space_before;
                parent_block = parent_block.getParent();
                if (parent_block is FORegion)
                    break;
                --repeat_guard;
            }

            // When even a single line cannot fit in the region, an info message is logged. The
            // message names the first node that can describe itself with a source location.
            if (line_progression > content_progression)
            {
                Logger.getLogger().info("line height + space before exceeds height of region");
                if (!line.empty())
                {
                    foreach (object firstNode in line)
                    {
                        if (firstNode is ObjectWithAttributes)
                        {
                            ObjectWithAttributes objectWithAttributes = (ObjectWithAttributes) firstNode;
                            Logger.getLogger().info("line includes " + objectWithAttributes.getDescriptionForErrorMessages() +
                                                    " from " + objectWithAttributes.getXMLLocation());
                            break;
                        }
                    }
                }

                // Only lines holding images are shrunk: such a line is cut to 80 percent of the
                // region's extent so it can be placed. For example, 500000 becomes 400000.
                // Text-only lines keep their oversize height.
                if (line.containsAnyImages() && content_progression != 0)
                    line.allocation_block_progression_dimension = (int)(content_progression * 0.8f);
            }
        }

        // This runs after the region adjustment, so a line of zero-height elements ends at zero
        // whatever was set above.
        checkFoZeroLineHeight(line);
    }

    /// <summary>
    /// The font is first looked up by the node's main font handle. When that returns null, the font
    /// factory resolves one from the node's own properties. The metric is scaled by the node's font
    /// size.
    /// </summary>
    private int getAscender(FInlineLevelNode word)
    {
        ILogicalFontRO font = m_rc.getFont(word.Fonts.MainFontHandle);
        if (font == null)
            font = m_rc.getFontFactory().getFont(word, -1);
        return (int)(font.getAscender() * word.FontSize);
    }

    /// <summary>
    /// The font descender is negated, as in calculateAscenderAndOtherMembers, so the result is a
    /// positive depth below the baseline.
    /// </summary>
    private int getDescender(FInlineLevelNode word)
    {
        ILogicalFontRO font = m_rc.getFont(word.Fonts.MainFontHandle);
        if (font == null)
            font = m_rc.getFontFactory().getFont(word, -1);
        return -(int)(font.getDescender() * word.FontSize);
    }

    /// <summary>
    /// Returns the height of the line's content box. This is the largest extent above the dominant
    /// baseline plus the largest extent below it, except when every node is after-edge aligned. As
    /// side effects it sets each node's ascender, descender, above_baseline, below_baseline,
    /// baseline_shift, half_leading and allocation_offset_top_edge, and the line's baseline
    /// positions. The callers add the leading around the returned value.
    /// </summary>
    protected int getMaxBox(FRenderingContext rc, FOBlock block, FFOLine line)
    {
        int above = 0;
        int below = 0;
        bool flag = false;
        // The flag records whether any non-whitespace node sits on the dominant baseline. When one
        // does, the leader-only and after-edge-only layouts below are never tried, and the line
        // keeps its own before and after edges.
        foreach (FInlineLevelNode inlineLevelNode in line)
        {
            if (!inlineLevelNode.getIsWhitespace())
            {
                if (inlineLevelNode.getAlignmentBaseline() == Baseline.Dominant)
                {
                    flag = true;
                    break;
                }
            }
        }

        ExtendedList<object> stack = new ExtendedList<object>();
        // Every node is first set to let baseline shifts grow the line. Only the exact value
        // "disregard-shifts" turns that off, for that node.
        foreach (FInlineLevelNode inlineLevelNode in line)
        {
            string str = inlineLevelNode.get(Ids.LINE_HEIGHT_SHIFT_ADJUSTMENT).getString(inlineLevelNode);
            inlineLevelNode.baselineShiftIncreasesLineHeight = true;
            if ("disregard-shifts".Equals(str))
                inlineLevelNode.baselineShiftIncreasesLineHeight = false;
        }

        // First pass. It measures each node relative to the dominant baseline and accumulates the
        // largest extent above and below it. Only nodes aligned to the dominant, middle or
        // after-edge baseline contribute to those maxima.
        foreach (FInlineLevelNode node in line)
        {
            int num1 = 0;
            float fontSize = node.FontSize;
            switch (node)
            {
                // Forced line breaks have no box and are ignored in measuring. They still receive
                // a top offset in the final loop.
                case PCDATA_LineBreak _:
                    continue;
                default:
                    ILogicalFontRO logicalFontRo = rc.getFont(node.Fonts.MainFontHandle) ?? m_rc.getFontFactory().getFont(node, -1);
                    node.baseline_shift = calculateBaselineShift(node, m_block_font, fontSize);
                    Baseline alignmentBaseline = node.getAlignmentBaseline();
                    // Nodes hung from the before edges cannot be measured until the line's top is
                    // known. They are deferred to the second pass below.
                    if (alignmentBaseline == Baseline.TextBeforeEdge || alignmentBaseline == Baseline.BeforeEdge)
                    {
                        stack.push_back(node);
                        continue;
                    }
                    bool flag2 = alignmentBaseline == Baseline.Dominant || Baseline.Middle == alignmentBaseline ||
                                 Baseline.AfterEdge == alignmentBaseline;
                    switch (node.getHeightSource())
                    {
                        // Text boxes use the font ascender and depth scaled by the font size. With
                        // 9000 above, 3000 below and a baseline shift of 2000 (positive moves the
                        // box up), the box becomes 11000 above and 1000 below. When shifts
                        // increase the line height, those shifted values enter the maxima. Under
                        // disregard-shifts, the maxima get 9000 and 3000 while the node still
                        // records 11000 and 1000 for placement.
                        case HeightSource.FontSize:
                            node.ascender = (int)(logicalFontRo.getAscender() * fontSize);
                            node.descender = -(int)(logicalFontRo.getDescender() * fontSize);
                            node.above_baseline = node.ascender;
                            node.below_baseline = node.descender;
                            if (flag2)
                            {
                                if (node.baselineShiftIncreasesLineHeight)
                                {
                                    node.above_baseline += node.baseline_shift;
                                    node.below_baseline -= node.baseline_shift;
                                    above = Math.Max(node.above_baseline, above);
                                    below = Math.Max(node.below_baseline, below);
                                }
                                else
                                {
                                    above = Math.Max(node.above_baseline, above);
                                    below = Math.Max(node.below_baseline, below);
                                    node.above_baseline += node.baseline_shift;
                                    node.below_baseline -= node.baseline_shift;
                                }
                            }

                            num1 = node.ascender + node.descender;
                            continue;
                        // An image's height comes from recalculating its block-progression
                        // dimension. External graphics use their own variant of that calculation.
                        case HeightSource.Image:
                            num1 = 0;
                            num1 = node is FOExternalGraphic
                                ? ((FOExternalGraphic)node).recalculateBlockProgressionDimension2()
                                : node.recalculateBlockProgressionDimension();
                            switch (alignmentBaseline)
                            {
                                case Baseline.BeforeEdge:
                                    continue;
                                case Baseline.TextBeforeEdge:
                                    continue;
                                // A middle-aligned image is split evenly around the baseline. A
                                // 20000-high image reaches 10000 above and 10000 below before any
                                // shift.
                                case Baseline.Middle:
                                    node.ascender = num1 / 2;
                                    node.above_baseline = num1 / 2;
                                    node.descender = node.ascender;
                                    node.below_baseline = node.above_baseline;
                                    if (!flag2)
                                        continue;
                                    if (node.baselineShiftIncreasesLineHeight)
                                    {
                                        above = Math.Max(node.above_baseline + node.baseline_shift, above);
                                        below = Math.Max(node.below_baseline - node.baseline_shift, below);
                                    }
                                    else
                                    {
                                        above = Math.Max(node.above_baseline, above);
                                        below = Math.Max(node.below_baseline, below);
                                    }

                                    node.above_baseline += node.baseline_shift;
                                    node.below_baseline -= node.baseline_shift;
                                    continue;
                                // An after-edge image rests entirely above the baseline at its
                                // full height. In this pass it does not enter the line maxima.
                                case Baseline.AfterEdge:
                                case Baseline.TextAfterEdge:
                                    node.above_baseline = num1;
                                    node.below_baseline = 0;
                                    continue;
                                // Dominant, and any other alignment, puts the image bottom on the
                                // baseline, so its whole height counts as ascender.
                                case Baseline.Dominant:
                                default:
                                    node.ascender = num1;
                                    node.above_baseline = node.ascender;
                                    node.descender = 0;
                                    if (!flag2)
                                        continue;
                                    if (node.baselineShiftIncreasesLineHeight)
                                    {
                                        node.above_baseline += node.baseline_shift;
                                        node.descender -= node.baseline_shift;
                                        above = Math.Max(node.above_baseline, above);
                                        continue;
                                    }

                                    above = Math.Max(node.ascender, above);
                                    node.above_baseline += node.baseline_shift;
                                    node.descender -= node.baseline_shift;
                                    continue;
                            }
                        // Inline containers are handled like images, except that the after-edge
                        // case also sets ascender and descender and adds to the maxima.
                        case HeightSource.InlineContainer:
                            num1 = node.recalculateBlockProgressionDimension();
                            switch (alignmentBaseline)
                            {
                                case Baseline.BeforeEdge:
                                    continue;
                                case Baseline.TextBeforeEdge:
                                    continue;
                                case Baseline.Middle:
                                    node.ascender = num1 / 2;
                                    node.descender = node.ascender;
                                    node.above_baseline = num1 / 2;
                                    node.below_baseline = node.above_baseline;
                                    if (!flag2)
                                        continue;
                                    if (node.baselineShiftIncreasesLineHeight)
                                    {
                                        node.above_baseline += node.baseline_shift;
                                        node.below_baseline -= node.baseline_shift;
                                        above = Math.Max(node.above_baseline, above);
                                        below = Math.Max(node.below_baseline, below);
                                        continue;
                                    }

                                    above = Math.Max(node.above_baseline, above);
                                    below = Math.Max(node.below_baseline, below);
                                    node.above_baseline += node.baseline_shift;
                                    node.below_baseline -= node.baseline_shift;
                                    continue;
                                case Baseline.AfterEdge:
                                case Baseline.TextAfterEdge:
                                    node.above_baseline = num1;
                                    node.below_baseline = 0;
                                    node.ascender = node.above_baseline;
                                    node.descender = node.below_baseline;
                                    if (!flag2)
                                        continue;
                                    if (node.baselineShiftIncreasesLineHeight)
                                    {
                                        node.above_baseline += node.baseline_shift;
                                        node.below_baseline -= node.baseline_shift;
                                        above = Math.Max(node.above_baseline, above);
                                        below = Math.Max(node.below_baseline, below);
                                        continue;
                                    }

                                    above = Math.Max(node.above_baseline, above);
                                    below = Math.Max(node.below_baseline, below);
                                    node.above_baseline += node.baseline_shift;
                                    node.below_baseline -= node.baseline_shift;
                                    continue;
                                // Dominant alignment, and any baseline not listed, leaves the
                                // switch so the container is placed by its first baseline below.
                                case Baseline.Dominant:
                                    break;
                            }

                            // An inline container sits on the dominant baseline at its first
                            // line's baseline, so the part above that baseline is its ascender.
                            // Other inline-container sources use the font ascender instead.
                            if (node is FOInlineContainer)
                            {
                                FOInlineContainer foInlineContainer = (FOInlineContainer)node;
                                node.ascender = foInlineContainer.getHeightAboveFirstBaseline();
                                node.above_baseline = node.ascender;
                            }
                            else
                                node.ascender = getAscender(node);

                            // The rest of the recalculated height hangs below the baseline. A
                            // 30000-high container with 8000 above gets 22000 below.
                            node.descender = num1 - node.ascender;
                            node.below_baseline = num1 - node.above_baseline;
                            if (flag2)
                            {
                                if (node.baselineShiftIncreasesLineHeight)
                                {
                                    node.above_baseline += node.baseline_shift;
                                    node.below_baseline -= node.baseline_shift;
                                    above = Math.Max(node.above_baseline, above);
                                    below = Math.Max(node.below_baseline, below);
                                }
                                else
                                {
                                    above = Math.Max(node.above_baseline, above);
                                    below = Math.Max(node.below_baseline, below);
                                    node.above_baseline += node.baseline_shift;
                                    node.below_baseline -= node.baseline_shift;
                                }
                            }

                            continue;
                        default:
                            continue;
                    }
            }
        }

        // The tallest extent above the dominant baseline found so far. The deferred nodes are hung
        // down from this height.
        int num2 = above;
        if (!stack.empty())
        {
            // Second pass over the before-edge and text-before-edge nodes, which are placed
            // relative to the top set by the first pass.
            foreach (FInlineLevelNode node in stack)
            {
                int num1 = 0;
                float fontSize = node.FontSize;
                ILogicalFontRO logicalFontRo = rc.getFont(node.Fonts.MainFontHandle) ?? m_rc.getFontFactory().getFont(node, -1);
                string str = node.get(Ids.LINE_HEIGHT_SHIFT_ADJUSTMENT).getString(node);
                node.baseline_shift = calculateBaselineShift(node, m_block_font, fontSize);
                Baseline alignmentBaseline = node.getAlignmentBaseline();
                switch (node.getHeightSource())
                {
                    // Deferred text keeps its full height but takes the line's above extent as its
                    // ascender, with the rest below. With num2 7000 and a 9000 + 3000 box, the
                    // node gets 7000 above and 5000 below. It enters the maxima only when shifts
                    // increase the line height.
                    case HeightSource.FontSize:
                        node.ascender = (int)(logicalFontRo.getAscender() * fontSize);
                        node.descender = -(int)(logicalFontRo.getDescender() * fontSize);
                        int num2_2 = node.ascender + node.descender;
                        node.ascender = num2;
                        node.above_baseline = num2;
                        node.descender = num2_2 - node.ascender;
                        node.below_baseline = num2_2 - node.above_baseline;
                        if (node.baselineShiftIncreasesLineHeight)
                        {
                            node.above_baseline += node.baseline_shift;
                            node.below_baseline -= node.baseline_shift;
                            above = Math.Max(node.above_baseline, above);
                            below = Math.Max(node.below_baseline, below);
                        }

                        num1 = num2_2;
                        break;
                    case HeightSource.Image:
                        num1 = 0;
                        num1 = node is FOExternalGraphic
                            ? ((FOExternalGraphic)node).recalculateBlockProgressionDimension2()
                            : node.recalculateBlockProgressionDimension();
                        // A deferred image hangs from the line top. Whatever part of it lies below
                        // the dominant baseline always enters the below maximum. With num2 9000
                        // and a 20000-high image, below becomes at least 11000. A shorter image
                        // gives 0.
                        if (alignmentBaseline == Baseline.BeforeEdge || alignmentBaseline == Baseline.TextBeforeEdge)
                        {
                            node.ascender = num2;
                            node.descender = Math.Max(0, num1 - num2);
                            node.above_baseline = num2;
                            node.below_baseline = node.descender;
                            if (node.baselineShiftIncreasesLineHeight)
                            {
                                node.above_baseline += node.baseline_shift;
                                node.below_baseline -= node.baseline_shift;
                            }

                            below = Math.Max(node.below_baseline, below);
                            break;
                        }

                        break;
                    case HeightSource.InlineContainer:
                        num1 = node.recalculateBlockProgressionDimension();
                        // A deferred inline container records its full height above the baseline
                        // and nothing below. It does not change the line maxima.
                        if (alignmentBaseline == Baseline.BeforeEdge || alignmentBaseline == Baseline.TextBeforeEdge)
                        {
                            node.ascender = num2;
                            node.descender = num1 - num2;
                            node.above_baseline = num1;
                            node.below_baseline = 0;
                            if (node.baselineShiftIncreasesLineHeight)
                            {
                                node.above_baseline += node.baseline_shift;
                                node.below_baseline -= node.baseline_shift;
                                break;
                            }

                            break;
                        }

                        break;
                }
            }
        }

        // num3 is the content height returned to the caller. num4 is the dominant baseline's
        // distance from the line top, offset by the half leading.
        int num3 = above + below;
        int num4 = m_half_leading + above;
        
        // Baselines are measured from the line top. With half leading 1200, above 9000, below 3000
        // and block font 9000/3000, the values are: dominant 10200, before edges 1200, after edges
        // 13200, and middle 10200 - 12000/2 = 4200.
        line.baseline_dominant_relative_to_line = num4;
        line.baseline_before_edge = m_half_leading;
        line.baseline_text_before_edge = num4 - m_block_ascender;
        line.baseline_after_edge = num4 + below;
        line.baseline_text_after_edge = num4 + m_block_descender;
        line.baseline_middle =
            num4 - (line.baseline_after_edge - line.baseline_before_edge) / 2;
        // A line made only of leaders, with no dominant-aligned text, puts its dominant and after
        // edges at the full line height. An empty line also takes this branch, because both counts
        // are zero. The new num4 also moves any dominant-aligned node in the final loop.
        if (!flag && line.getLeaders().size() == line.size())
        {
            num4 = m_line_height;
            line.baseline_after_edge = m_line_height;
            line.baseline_text_after_edge = m_line_height;
            flag = true;
        }

        // When every node is after-edge or text-after-edge aligned, the after edges move to the
        // tallest such node. The content height becomes the larger of that node's height and the
        // below extent.
        if (!flag)
        {
            bool flag1 = true;
            int num2_2 = 0;
            foreach (FInlineLevelNode inlineLevelNode in line)
            {
                Baseline nodeBaseline = inlineLevelNode.getAlignmentBaseline();
                if (nodeBaseline != Baseline.AfterEdge && nodeBaseline != Baseline.TextAfterEdge)
                {
                    flag1 = false;
                    break;
                }

                num2_2 = Math.Max(num2_2, inlineLevelNode.above_baseline);
            }

            if (flag1)
            {
                line.baseline_after_edge = num2_2;
                line.baseline_text_after_edge = num2_2;
                flag = true;
                line.baseline_dominant_relative_to_line = num4;
                line.baseline_middle =
                    num4 - (line.baseline_after_edge - line.baseline_before_edge) / 2;
                num3 = Math.Max(below, num2_2);
            }
        }

        // In a mixed line, the before and after edges snap to the block font's text edges.
        if (!flag)
        {
            line.baseline_before_edge = line.baseline_text_before_edge;
            line.baseline_after_edge = line.baseline_text_after_edge;
        }

        // Final pass. Each node gets the line's half leading and a top offset measured from the
        // line top, taken from the baseline it aligns to.
        foreach (FInlineLevelNode inlineLevelNode1 in line)
        {
            Baseline alignmentBaseline = inlineLevelNode1.getAlignmentBaseline();
            inlineLevelNode1.half_leading = m_half_leading;
            switch (alignmentBaseline)
            {
                case Baseline.Dominant:
                case Baseline.Middle:
                    // A node on the dominant or middle baseline is placed so that its
                    // above-baseline extent ends at num4. The middle case uses the dominant
                    // position here too.
                    inlineLevelNode1.allocation_offset_top_edge = num4 - inlineLevelNode1.above_baseline;
                    break;
                case Baseline.BeforeEdge:
                    inlineLevelNode1.allocation_offset_top_edge = line.baseline_before_edge;
                    break;
                case Baseline.TextBeforeEdge:
                    inlineLevelNode1.allocation_offset_top_edge = line.baseline_text_before_edge;
                    break;
                case Baseline.AfterEdge:
                    inlineLevelNode1.allocation_offset_top_edge = line.baseline_after_edge - inlineLevelNode1.above_baseline;
                    break;
                case Baseline.TextAfterEdge:
                    // A text-after-edge node drops its half leading, and its ascender is replaced
                    // by the line's content height.
                    inlineLevelNode1.half_leading = 0;
                    inlineLevelNode1.ascender = num3;
                    inlineLevelNode1.allocation_offset_top_edge = line.baseline_text_after_edge - inlineLevelNode1.above_baseline;
                    break;
            }
        }

        return num3;
    }

    /// <summary>
    /// Places the line at the bottom of what the block has stacked so far and at the block's left
    /// content edge. It then lets the line expand leaders, align and position its words.
    /// </summary>
    public void ExpandLeadersThenAlignThenPositionWords(FRenderingContext rc, FOBlock block, FFOLine line,
        ESituation Situation)
    {
        line.allocation_offset_left_edge = 0;
        line.allocation_offset_top_edge = block.cumulative_block_progression_dimension;
        // A line with no inline dimension yet takes the block's content width for both its
        // allocation and content widths.
        if (line.allocation_ipd == 0)
            line.allocation_ipd = line.content_ipd = block.content_ipd;
        line.ExpandLeadersThenAlignThenPositionWords(m_rc, block, Situation);
    }

    /// <summary>
    /// Resolves the node's baseline-shift property to an integer via getMps. Every enum case,
    /// including the default, returns that same value, so the case only matters to the switch and
    /// not to the result.
    /// </summary>
    public static int calculateBaselineShift(ObjectWithAttributes word, ILogicalFontRO font, float fontSize)
    {
        eBaselineShift eBaselineShift = ((BaselineShiftProperty)word.get(Ids.BASELINE_SHIFT)).getShift();
        int num = 0;
        switch (eBaselineShift)
        {
            case ibex4.constants.eBaselineShift.baseline:
                num = word.get(Ids.BASELINE_SHIFT).getMps(word);
                break;
            case ibex4.constants.eBaselineShift.subscript:
                num = word.get(Ids.BASELINE_SHIFT).getMps(word);
                break;
            case ibex4.constants.eBaselineShift.superscript:
                num = word.get(Ids.BASELINE_SHIFT).getMps(word);
                break;
            case ibex4.constants.eBaselineShift.length:
            default:
                num = word.get(Ids.BASELINE_SHIFT).getMps(word);
                break;
        }

        return num;
    }
}
