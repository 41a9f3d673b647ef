/*
 * Splits a block-level layout object across pages, columns and regions in two phases. In the first
 * phase, CreatePartialSolutionsForVerticalLayout (children stacked in block progression) or
 * createPartialSolutionsForHorizontalLayout (side-by-side children) walks the children and adds
 * FSolution nodes that describe candidate break points to a caller-supplied solution. In the
 * second phase, splitForVerticalLayout or splitForHorizontalLayout takes a chosen solution, builds
 * a new head node and moves or splits the accepted children into it. SolutionHelperAdaptor
 * supplies all per-class behaviour: child access, the solution type, and hooks for widows,
 * orphans, rowspans, headers and post-split work; its defaults are neutral. The planning methods
 * share and update the at-top-of-page and at-top-of-column flags on the GetAreaContext they are
 * given. Vertical splitting removes children from the front of the adaptor, so the solution's
 * accepted blocks must be the block's leading children in order.
 */
namespace ibex4.layout;

using ibex4.collections;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tableandcaption;
using ibex4.formattingobjects.tables;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;

using ExtendedList = ibex4.formattingobjects.ExtendedList<object>;

/// <summary>
/// Abstract adaptor that provides object-specific behaviors for FSolution.
/// Wraps an ObjectWithAttributes and delegates child-iteration, split,
/// and positioning decisions to a concrete subclass.
/// </summary>
internal abstract partial class SolutionHelperAdaptor
{
    /// <summary>
    /// The layout object whose children are planned and split. It is set once by the constructor
    /// and read through getBlock.
    /// </summary>
    private ObjectWithAttributes _block;

    public SolutionHelperAdaptor(ObjectWithAttributes b)
    {
        this._block = b;
    }

    /// <summary>
    /// Upper bound for getChildElementAt. The vertical planner compares it with the number of
    /// children already visited to decide whether any are left.
    /// </summary>
    public abstract int getChildElementsSize();

    /// <summary>
    /// Valid indexes run from zero to getChildElementsSize() - 1. The planners cast the result to
    /// BlockOrInlineLevelNode or BlockLevelNode, depending on the layout direction.
    /// </summary>
    public abstract ObjectWithAttributes getChildElementAt(int index);

    /// <summary>
    /// When true, vertical planning adds one whole-element solution and stops, while horizontal
    /// planning returns without adding anything.
    /// </summary>
    public abstract bool empty();

    /// <summary>
    /// Produces the empty head node that a split fills. Both split methods call InitialiseHead on
    /// it from the original block before anything is added.
    /// </summary>
    public abstract BlockLevelNode createObjectOfSameClass(FRenderingContext rc);

    /// <summary>
    /// Attaches a moved or split child to the head. In vertical splitting the caller sets the
    /// child's parent itself afterwards.
    /// </summary>
    public abstract void addChildElementToHeadElement(
        BlockLevelNode head,
        ObjectWithAttributes child);

    /// <summary>
    /// Called once for every solution node the vertical planner builds: committed breakpoints,
    /// pending candidates, empty-block solutions and prefix solutions for recursive splits.
    /// </summary>
    public abstract FSolution getClassSpecificSolution();

    /// <summary>
    /// Horizontal splitting calls this to put a fresh continuation cell in place of a table cell
    /// that was moved whole into the head.
    /// </summary>
    public virtual void replace(ObjectWithAttributes existing,
        ObjectWithAttributes newie)
    {
    }

    /// <summary>
    /// When true, performSimpleSplit removes each child it moves into the head from the region's
    /// unpositioned block list.
    /// </summary>
    public virtual bool updateUnpositionedBlockList()
    {
        return false;
    }

    /// <summary>
    /// Receives the index of the current child. When true, that child is kept pending instead of
    /// committed, and its candidate solution gets at least WIDOW_ORPHAN_LINK strength.
    /// </summary>
    public virtual bool getRemainingLinesAreNotEnoughForWidows(int accepted)
    {
        return false;
    }

    /// <summary>
    /// Both planning methods call this first, before any child count or child is read.
    /// </summary>
    public virtual void preprocess()
    {
    }

    /// <summary>
    /// When true, vertical planning adds no solutions unless the leading lines bound by widows plus
    /// orphans are taller than the whole region.
    /// </summary>
    public virtual bool getWidowsOrphansPreventSplit(bool clipping)
    {
        return false;
    }

    public ObjectWithAttributes getBlock()
    {
        return this._block;
    }

    public virtual bool childObjectsReplaceCurrentHeaderAndFooter()
    {
        return false;
    }

    /// <summary>
    /// When true for the first child that did not fit, the vertical planner does not try to split
    /// that child.
    /// </summary>
    public virtual bool getTypeCannotBeSplit(ObjectWithAttributes obj)
    {
        return false;
    }

    /// <summary>
    /// The vertical planner calls this once with its own context before fitting, and again on each
    /// child context it creates before recursing into a child.
    /// </summary>
    public virtual void populateWidowOrphanValues(GetAreaContext childContext)
    {
    }

    /// <summary>
    /// Called on the new head right after the children have been moved, before any other post-split
    /// hook.
    /// </summary>
    public virtual void moveFootnotes(BlockLevelNode head)
    {
    }

    /// <summary>
    /// When false, and the split code is not forced, the vertical planner measures prevailing
    /// header and footer heights for a table row it tries to split.
    /// </summary>
    public virtual bool getHeadersAreFixed()
    {
        return true;
    }

    /// <summary>
    /// When true, the child-fitting loop is skipped entirely, so vertical planning goes straight to
    /// splitting the first child.
    /// </summary>
    public virtual bool getAlwaysUseSplitCode()
    {
        return false;
    }

    /// <summary>
    /// Last hook of both split methods. didSplitLastRow is true only when the vertical split
    /// produced a piece of a partially accepted child; the horizontal split always passes false.
    /// </summary>
    public virtual void postSplitProcessing(
        FRenderingContext rc,
        AreaStack stack,
        FORegion region,
        BlockLevelNode head,
        bool didSplitLastRow,
        int current_column_number)
    {
    }

    /// <summary>
    /// When false, horizontal planning returns without adding any solution.
    /// </summary>
    public virtual bool getAllElementsCanBeSplit(
        FRenderingContext rc,
        GetAreaContext context)
    {
        return true;
    }

    /// <summary>
    /// Horizontal planning calls this for every child that fits whole and calls setCumulativeBPD on
    /// the result directly, so adaptors used with horizontal layout need to return a solution here.
    /// </summary>
    public virtual FSolution getClassSpecificSolutionForChild(
        BlockLevelNode child)
    {
        return null;
    }

    /// <summary>
    /// Any positive result is merged by maximum into the vertical planner's rowspan counter. While
    /// that counter is positive, children stay pending instead of being committed.
    /// </summary>
    public virtual int getPendingRowspanForCellsWhichHaveKeepTogether(
        FRenderingContext rc,
        ObjectWithAttributes row,
        int mps)
    {
        return 0;
    }

    /// <summary>
    /// Receives the committed child count, the pending child count and the full mps. When false,
    /// the vertical planner leaves the child that did not fit unsplit.
    /// </summary>
    public virtual bool shouldTryAndSplitRow(
        FRenderingContext rc,
        int acceptedBlocks,
        int blocksWithKeepWithNext,
        int availableExcludingHeader,
        GetAreaContext context)
    {
        return true;
    }

    public virtual bool getLayoutIsVertical()
    {
        return true;
    }

    /// <summary>
    /// Removes floats from the head area created for blocks that were split
    /// across regions, when the head is a reference area.
    /// </summary>
    public virtual void postSplitFloatRemoval(
        FRenderingContext rc,
        AreaStack stack,
        FORegion region,
        BlockLevelNode head)
    {
        // Only heads that are reference areas have floats removed; other heads are left unchanged.
        if (head is AReferenceArea)
        {
            head.removeFloatsForBlocksSplitOff();
        }
    }
}

/// <summary>
/// Manages the process of splitting a block-level layout object into per-page
/// (per-region) pieces. It produces an FSolution tree that describes, for
/// each page or column, which children belong to that region and how the
/// partition was made (split or whole-element).
/// </summary>
/// <remarks>
/// Key methods:
/// - CreatePartialSolutionsForVerticalLayout – builds solution for vertical
///   BPD layouts (e.g. block with children, table, table row).
/// - splitForVerticalLayout – actually performs the split using the solution.
/// - createPartialSolutionsForHorizontalLayout – builds solution for
///   side-by-side children (e.g. table row cells, list item label and body).
/// - splitForHorizontalLayout – performs the split for horizontal layouts.
/// - makeSolForEmptyBlock – creates a solution for empty block elements.
///
/// Widows and orphans (formatting rules that keep a minimum number of lines at
/// the top or bottom of a page) drive much of the algorithmic complexity here,
/// as do keep-with-next / keep-with-previous, break-before / break-after, and
/// rowspan requirements for table rows.
/// </remarks>
internal class SolutionHelper
{
    /// <summary>
    /// Creates an FSolution for an empty block, covering its
    /// block-progression dimension.
    /// </summary>
    public FSolution makeSolForEmptyBlock(
        AreaStack stack,
        SolutionHelperAdaptor adaptor,
        ObjectWithAttributes block)
    {
        // The cumulative BPD is the block's offset from the region top plus its own BPD. For
        // example, an offset of 1000 and a BPD of 500 give 1500. The absolute-positioning flag is
        // passed through with it.
        FSolution sol = adaptor.getClassSpecificSolution();
        sol.setCumulativeBPD(
            block.getCumulativeOffsetFromRegionV(stack)
                + block.allocation_block_progression_dimension,
            block.getIsAbsolutelyPositioned());
        // A whole-element solution is skipped by getListOfSplitObjectsFromSolution, so the empty
        // block is never listed as split.
        sol.AcceptEntireElement = true;
        return sol;
    }

    private bool getAtTopOfFirstOrOnlyColumn(
        FSpanReferenceArea sra,
        NormalFlowReferenceArea nra)
    {
        // A span covering all columns counts as the first column. Otherwise only column number 0
        // qualifies, and a null normal-flow area gives false.
        if (sra is FSpanReferenceArea_All)
        {
            return true;
        }
        if (nra != null && nra.getColumnNumber() == 0)
        {
            return true;
        }
        return false;
    }

    private EBreakType getTerminatingBreakType(
        SubRegion mra,
        FSpanReferenceArea sra,
        NormalFlowReferenceArea nra,
        bool at_top_of_page,
        bool at_top_of_column,
        EBreakType break_type_before,
        bool current_page_is_even)
    {
        // The break-before is absorbed (None) only when the layout is already at a fresh start
        // that satisfies it; otherwise the break is returned and ends the current region. The page
        // branch and the column branch are identical.
        EBreakType result = EBreakType.None;
        if (at_top_of_page)
        {
            // At the top of a page or column, a column break is always absorbed.
            if (break_type_before == EBreakType.column)
            {
                result = EBreakType.None;
            }
            else if (break_type_before == EBreakType.page_before)
            {
                // When the sub-region has more than one span area, a page break is kept even at
                // the top.
                if (mra.getSpanReferenceAreaCount() > 1)
                {
                    result = EBreakType.page_before;
                }
                else if (this.getAtTopOfFirstOrOnlyColumn(sra, nra))
                {
                    result = EBreakType.None;
                }
                else
                {
                    result = EBreakType.page_before;
                }
            }
            else if (break_type_before == EBreakType.even_page)
            {
                // For even_page on an odd page, the break is kept. For example, physical page 3 at
                // the top of its only column still yields even_page.
                if (!current_page_is_even)
                {
                    result = EBreakType.even_page;
                }
                else if (mra.getSpanReferenceAreaCount() > 1)
                {
                    result = EBreakType.even_page;
                }
                else if (this.getAtTopOfFirstOrOnlyColumn(sra, nra))
                {
                    result = EBreakType.None;
                }
                else
                {
                    result = EBreakType.even_page;
                }
            }
            else if (break_type_before == EBreakType.odd_page)
            {
                // For odd_page on an even page, the break is kept. On odd page 3 with one span
                // area, at column 0, the break is absorbed and None is returned.
                if (current_page_is_even)
                {
                    result = EBreakType.odd_page;
                }
                else if (mra.getSpanReferenceAreaCount() > 1)
                {
                    result = EBreakType.odd_page;
                }
                else if (this.getAtTopOfFirstOrOnlyColumn(sra, nra))
                {
                    result = EBreakType.None;
                }
                else
                {
                    result = EBreakType.odd_page;
                }
            }
        }
        else if (at_top_of_column)
        {
            if (break_type_before == EBreakType.column)
            {
                result = EBreakType.None;
            }
            else if (break_type_before == EBreakType.page_before)
            {
                if (mra.getSpanReferenceAreaCount() > 1)
                {
                    result = EBreakType.page_before;
                }
                else if (this.getAtTopOfFirstOrOnlyColumn(sra, nra))
                {
                    result = EBreakType.None;
                }
                else
                {
                    result = EBreakType.page_before;
                }
            }
            else if (break_type_before == EBreakType.even_page)
            {
                if (!current_page_is_even)
                {
                    result = EBreakType.even_page;
                }
                else if (mra.getSpanReferenceAreaCount() > 1)
                {
                    result = EBreakType.even_page;
                }
                else if (this.getAtTopOfFirstOrOnlyColumn(sra, nra))
                {
                    result = EBreakType.None;
                }
                else
                {
                    result = EBreakType.even_page;
                }
            }
            else if (break_type_before == EBreakType.odd_page)
            {
                if (current_page_is_even)
                {
                    result = EBreakType.odd_page;
                }
                else if (mra.getSpanReferenceAreaCount() > 1)
                {
                    result = EBreakType.odd_page;
                }
                else if (this.getAtTopOfFirstOrOnlyColumn(sra, nra))
                {
                    result = EBreakType.None;
                }
                else
                {
                    result = EBreakType.odd_page;
                }
            }
        }
        else if (break_type_before == EBreakType.column)
        {
            result = EBreakType.column;
        }
        else
        {
            result = break_type_before;
        }
        return result;
    }

    /// <summary>
    /// Builds an FSolution tree for a vertically-laid-out block.
    /// Iterates over child blocks/lines, deciding at each step whether a child
    /// fits entirely in the remaining space (MPS) or must be split.
    /// </summary>
    public void CreatePartialSolutionsForVerticalLayout(
        FRenderingContext rc,
        AreaStack stack,
        FSolution sol,
        GetAreaContext context,
        SolutionHelperAdaptor adaptor,
        int current_column_number)
    {
        ObjectWithAttributes block = adaptor.getBlock();
        FORegion current = stack.getRegion();

        adaptor.preprocess();

        // The leading FFOLine children, up to widows plus orphans of them, are summed. Splitting
        // continues only if they are taller than the whole region. For example, widows 2, orphans
        // 2 and four 300-unit lines give 1200: against a 1000 region planning continues, and
        // against 1500 it returns. A single child, or a null region, also returns.
        if (adaptor.getWidowsOrphansPreventSplit(context.clipping))
        {
            bool canDivideWidowOrphanPair = false;
            if (adaptor.getChildElementsSize() > 1)
            {
                // Widows and orphans can't be split on the page, so check
                // if there are enough lines on either the current page
                // or in MPS
                int widows = block.getWidows();
                int orphans = block.getOrphans();
                int count = 0;
                int totalBPDWithWidowsOrphans = 0;
                while (count < widows + orphans
                       && count < adaptor.getChildElementsSize())
                {
                    ObjectWithAttributes child =
                        adaptor.getChildElementAt(count);
                    // The sum covers only the unbroken run of lines at the start; the first
                    // non-line child stops it.
                    if (!(child is FFOLine))
                    {
                        break;
                    }
                    totalBPDWithWidowsOrphans +=
                        child.allocation_block_progression_dimension;
                    count++;
                }

                if (current != null
                    && totalBPDWithWidowsOrphans
                    > current.allocation_block_progression_dimension)
                {
                    canDivideWidowOrphanPair = true;
                }
            }

            if (!canDivideWidowOrphanPair)
            {
                return;
            }
        }

        // An empty block gets a single whole-element solution and no per-child planning.
        if (adaptor.empty())
        {
            SolutionHelper helper = new SolutionHelper();
            sol.addChild(
                helper.makeSolForEmptyBlock(stack, adaptor, adaptor.getBlock()));
            return;
        }

        // The total BPD accepted in this region, including the current child and its extra cost,
        // must not exceed mps.
        int mps = context.getMps();
        bool headersAreFixed = adaptor.getHeadersAreFixed();
        bool alwaysUseSplitCode = adaptor.getAlwaysUseSplitCode();

        EBreakType terminating_break_type = EBreakType.None;

        // remaining_blocks_before counts the children already committed to a breakpoint.
        // remaining_objects holds visited children that fit but are still pending because of keep,
        // orphan or rowspan rules. Their sum is the index of the next child.
        ExtendedList remaining_objects = new ExtendedList();
        int remaining_blocks_before = 0;
        FSolution split_column_sol = null;

        NormalFlowReferenceArea nra = stack.getNormalFlowReferenceArea(false);
        FSpanReferenceArea sra = stack.getSpanReferenceArea();
        SubRegion mra = stack.getSubRegion();

        // Page number parity: 0 = page 0 (even), 1 = page 1 (odd), etc.
        bool current_page_is_even = rc.getPageNumberPhysical() % 2 == 0;

        if (adaptor.getChildElementsSize() < 1)
        {
            return;
        }

        // Counter for keep-with-next strength. When > 0, the current block
        // must be kept with the next block on the same page or region.
        int keepWithNextStrength = 0;
        // Positive while a table-cell rowspan requirement is still pending. Children stay
        // uncommitted until it reaches zero, and it drops by one for each child placed.
        int rowspanInCellsNotYetSatisifed = 0;

        adaptor.populateWidowOrphanValues(context);

        // When true, widows/orphans preventing split is in effect for
        // consecutive FFOLine children.
        bool widowsOrphansPreventSplit = true;

        // Sums the BPD, spaces included, of every visited child that is not absolutely positioned,
        // whether committed or pending; extra costs are not added.
        int totalAcceptedBPD = 0;
        // Only a block that has not already been split starts at the top of its region; this flag
        // feeds the child's extra cost when it is the last element on the page.
        bool atTopOfRegion = !block.getHasBeenSplit();
        BlockOrInlineLevelNode child_level_obj = null;
        // Runs while unvisited children remain, and stops early at the first child that does not
        // fit or that carries a break.
        while (!alwaysUseSplitCode
               && adaptor.getChildElementsSize()
               - (remaining_blocks_before + remaining_objects.size()) > 0)
        {
            EBreakType actual_break = EBreakType.None;
            EBreakType break_after = EBreakType.None;
            ObjectWithAttributes nextChildObject = null;
            int remainingBlocksInBlock =
                remaining_blocks_before + remaining_objects.size();

            child_level_obj = (BlockOrInlineLevelNode)adaptor.getChildElementAt(
                remainingBlocksInBlock);
            // The following child, when there is one, supplies the keep-with-previous strength and
            // the within-column keep test.
            if (remainingBlocksInBlock + 1 < adaptor.getChildElementsSize())
            {
                nextChildObject = adaptor.getChildElementAt(
                    remainingBlocksInBlock + 1);
            }

            // For block-level children, space-before and space-after are added to BPD.
            // additionalCost takes part only in the fit test.
            int BPD = child_level_obj.allocation_block_progression_dimension;
            int additionalCost =
                child_level_obj.getAdditionalCostIfLastElementOnPage(
                    atTopOfRegion);

            if (child_level_obj is BlockLevelNode)
            {
                BlockLevelNode blockChild = (BlockLevelNode)child_level_obj;
                BPD += blockChild.space_before;
                BPD += blockChild.space_after;
                actual_break = blockChild.getPageOrColumnBreakBefore();

                int span = child_level_obj.getSpan();
                // A multi-column span that would run past the last column forces a page break. For
                // example, column 2 of 3 with span 2 gives 4 > 3. Spans of int.MaxValue are
                // excluded from this test.
                if (span > 1
                    && span < int.MaxValue
                    && current.getColumnCount() > 1
                    && current_column_number + span
                    > current.getColumnCount())
                {
                    actual_break = EBreakType.page_before;
                }

                break_after = blockChild.getPageOrColumnBreakAfter();
            }

            // Absolutely positioned children take no block-progression space and always pass the
            // fit test.
            if (child_level_obj.getIsAbsolutelyPositioned())
            {
                BPD = 0;
            }

            bool at_top_of_page = context.getAtTopOfPage();
            bool at_top_of_column = context.getAtTopOfColumn();
            // Recomputed for every child from that child's own break-before, so a break that was
            // absorbed earlier does not carry over.
            terminating_break_type = this.getTerminatingBreakType(
                mra,
                sra,
                nra,
                at_top_of_page,
                at_top_of_column,
                actual_break,
                current_page_is_even);

            // Fit each child object into remaining MPS
            bool bpd_okay = false;
            if (child_level_obj.getIsAbsolutelyPositioned())
            {
                bpd_okay = true;
            }
            else
            {
                // Example: with mps 10000, an accepted total of 8000, BPD 1500 and cost 200, the
                // sum is 9700, so the child fits. With a BPD of 2200 the sum is 10400 and the loop
                // ends.
                bpd_okay = mps >= totalAcceptedBPD + BPD + additionalCost;
                if (bpd_okay && child_level_obj is FOTableRow)
                {
                    FOTableRow row = (FOTableRow)child_level_obj;
                    // A table row is measured again with full-height cells, given the space left
                    // after this row. The fit test is repeated with that height only when it is
                    // taller than the row's own BPD.
                    int mpsUsingCurrentBlock =
                        mps - (totalAcceptedBPD + BPD + additionalCost);
                    int measuredBPDForRow = row.getHeightWithFullHeightCells(
                        rc,
                        mpsUsingCurrentBlock);

                    // Full-height cells may cause the row to overflow MPS.
                    if (measuredBPDForRow > BPD)
                    {
                        bpd_okay = mps >= totalAcceptedBPD + measuredBPDForRow
                                           + additionalCost;
                    }
                }
            }

            // The first child with a terminating break or without enough room ends the loop.
            // Without a break, that child becomes the split candidate below.
            if (!(terminating_break_type == EBreakType.None && bpd_okay))
            {
                break;
            }

            int keepWithPrevStrength = nextChildObject != null
                ? nextChildObject.getKeepWithPrevStrength()
                : 0;

            // The first matching rule decides. A true result commits this child and all pending
            // children as one breakpoint; a false result adds the child to the pending list.
            bool fits_completely = false;
            if (keepWithNextStrength > 0 && BPD < keepWithNextStrength)
            {
                fits_completely = false;
                keepWithNextStrength -= BPD;
            }
            else if (context.getAtTopOfPage()
                && child_level_obj.getKeepWithNextStrength() == 0
                && keepWithPrevStrength == 0)
            {
                fits_completely = true;
            }
            else if (rowspanInCellsNotYetSatisifed > 0)
            {
                fits_completely = false;
            }
            else if (widowsOrphansPreventSplit
                && child_level_obj is FFOLine
                && remainingBlocksInBlock + 1 < context.orphans)
            {
                fits_completely = false;
            }
            else if (adaptor.getRemainingLinesAreNotEnoughForWidows(
                remainingBlocksInBlock))
            {
                fits_completely = false;
            }
            else
            {
                // A new rowspan requirement can only raise the counter. For example, a counter of
                // 1 and a match of 3 give 3, so this child and the next two stay pending.
                int pendingRowspanMatch =
                    adaptor.getPendingRowspanForCellsWhichHaveKeepTogether(
                        rc,
                        child_level_obj,
                        context.getMps());
                if (pendingRowspanMatch > 0)
                {
                    rowspanInCellsNotYetSatisifed = System.Math.Max(
                        rowspanInCellsNotYetSatisifed,
                        pendingRowspanMatch);
                }

                if (rowspanInCellsNotYetSatisifed > 0)
                {
                    fits_completely = false;
                }
                else if (child_level_obj.getHasKeepWithNextWithinPageOrColumn())
                {
                    fits_completely = false;
                }
                else if (keepWithPrevStrength > 0)
                {
                    fits_completely = false;
                }
                else
                {
                    fits_completely = true;
                }
            }

            if (fits_completely)
            {
                // Check for breaks embedded in descendants before
                // committing to this child.
                if (child_level_obj is BlockLevelNode)
                {
                    // Only column, page_before and page_after breaks inside the child's
                    // descendants turn the commit into a recursive split; any other result leaves
                    // the break type unchanged.
                    EBreakType breakBeforeWithinDescendants =
                        FPositionAndSplitHelper.containsChildrenWithPageOrColumnBreaks(
                            rc,
                            (BlockLevelNode)child_level_obj,
                            at_top_of_page,
                            at_top_of_column);
                    if (breakBeforeWithinDescendants == EBreakType.column)
                    {
                        terminating_break_type = breakBeforeWithinDescendants;
                    }
                    else if (breakBeforeWithinDescendants
                        == EBreakType.page_before)
                    {
                        terminating_break_type = breakBeforeWithinDescendants;
                    }
                    else if (breakBeforeWithinDescendants
                        == EBreakType.page_after)
                    {
                        terminating_break_type = breakBeforeWithinDescendants;
                    }
                }

                if (terminating_break_type == EBreakType.None)
                {
                    // Create a solution that accepts all blocks up to and
                    // including this one.
                    split_column_sol = adaptor.getClassSpecificSolution();
                    split_column_sol.setCumulativeBPD(
                        child_level_obj.getCumulativeOffsetFromRegionV(stack)
                            + child_level_obj
                            .allocation_block_progression_dimension,
                        child_level_obj.getIsAbsolutelyPositioned());
                    split_column_sol.addFullyAcceptedBlocks(
                        adaptor,
                        remaining_blocks_before);
                    split_column_sol.addFullyAcceptedBlocks(
                        remaining_objects,
                        remaining_objects.size());
                    remaining_blocks_before += remaining_objects.size();
                    remaining_objects.clear();
                    split_column_sol.addFullyAcceptedBlock(
                        child_level_obj);
                    remaining_blocks_before++;
                    sol.addChild(split_column_sol);

                    // At the top of a later column the solution carries the
                    // child's keep-with-next strength; otherwise it counts
                    // the blocks that must stay with the next one.
                    bool keepWithNextNewSolHandling = false;
                    // The pending list has just been cleared, so this test depends on being at the
                    // top of the page in a column after the first.
                    if (context.getAtTopOfPage()
                        && ExtendedList.empty(remaining_objects)
                        && nra != null
                        && nra.getColumnNumber() > 0)
                    {
                        split_column_sol.KeepWithNextOrPrevStrength =
                            child_level_obj.getKeepWithNextStrength();
                        keepWithNextNewSolHandling = true;
                    }

                    if (!keepWithNextNewSolHandling)
                    {
                        // Because the pending list was just cleared, this count is zero, and it
                        // becomes one when this child or the next child asks to stay in the same
                        // page or column.
                        split_column_sol.KeepWithNextBlocksCount =
                            remaining_objects.size();
                        if (child_level_obj.getKeepWithNextOnPageOrColumn())
                        {
                            split_column_sol.KeepWithNextBlocksCount++;
                        }
                        else if (nextChildObject != null
                            && nextChildObject.getKeepWithPrevWithinColumn())
                        {
                            split_column_sol.KeepWithNextBlocksCount++;
                        }
                    }

                    // Reset after each commit, so keep strength never carries over between
                    // breakpoints.
                    keepWithNextStrength = 0;
                }
                else
                {
                    // Child found to have embedded break - get partial
                    // solutions from child or recurse.
                    GetAreaContext childContext =
                        new GetAreaContext(context);
                    childContext.setMps(mps);
                    childContext.setAtTopOfPage(context, sol);
                    childContext.parent = block;

                    adaptor.populateWidowOrphanValues(childContext);

                    FSolution headerSolution =
                        adaptor.getClassSpecificSolution();
                    headerSolution.addFullyAcceptedBlocks(
                        adaptor,
                        remaining_blocks_before);
                    headerSolution.addFullyAcceptedBlocks(
                        remaining_objects,
                        remaining_objects.size());
                    ((SupportsPartialSolutions)child_level_obj)
                        .getPartialSolutions(
                            rc,
                            stack,
                            headerSolution,
                            childContext,
                            current_column_number);
                    // The prefix is kept only if the child produced at least one sub-solution.
                    // Once it is kept, the context is no longer at the top of a page or column.
                    if (headerSolution.getSubSolutionCount() > 0)
                    {
                        sol.addChild(headerSolution);
                        context
                            .setAtTopOfPage(false)
                            .setAtTopOfColumn(false);
                    }
                }
            }
            else
            {
                // A pending child still gets a candidate solution that ends after it. The solution
                // records how many pending children precede the break, one less than the rowspan
                // counter (3 gives 2, 0 gives -1), and the stronger of the two keep values.
                remaining_objects.push_back(child_level_obj);

                split_column_sol = adaptor.getClassSpecificSolution();
                split_column_sol.setCumulativeBPD(
                    child_level_obj.getCumulativeOffsetFromRegionV(stack)
                        + child_level_obj.allocation_block_progression_dimension,
                    child_level_obj.getIsAbsolutelyPositioned());
                split_column_sol.KeepWithNextBlocksCount =
                    remaining_objects.size();
                split_column_sol.addFullyAcceptedBlocks(
                    adaptor,
                    remaining_blocks_before);
                split_column_sol.addFullyAcceptedBlocks(
                    remaining_objects,
                    remaining_objects.size());
                split_column_sol.UnsatisfiedRowspanRequirement =
                    rowspanInCellsNotYetSatisifed - 1;

                // Determine keep-with-next/previous priority values.
                int childKeepWithNext =
                    child_level_obj.getKeepWithNextStrength();
                int childKeepWithPrev = 0;
                if (nextChildObject != null)
                {
                    childKeepWithPrev =
                        nextChildObject.getKeepWithPrevStrength();
                }
                split_column_sol.KeepWithNextOrPrevStrength =
                    System.Math.Max(childKeepWithNext, childKeepWithPrev);

                if (widowsOrphansPreventSplit
                    && child_level_obj is FFOLine
                    && remainingBlocksInBlock < context.orphans)
                {
                    split_column_sol.KeepWithNextOrPrevStrength =
                        System.Math.Max(
                            split_column_sol.KeepWithNextOrPrevStrength,
                            Strengths.WIDOW_ORPHAN_LINK);
                }
                else if (adaptor.getRemainingLinesAreNotEnoughForWidows(
                    remainingBlocksInBlock))
                {
                    split_column_sol.KeepWithNextOrPrevStrength =
                        System.Math.Max(
                            split_column_sol.KeepWithNextOrPrevStrength,
                            Strengths.WIDOW_ORPHAN_LINK);
                }

                sol.addChild(split_column_sol);
            }

            // A child with positive BPD clears the at-top flags in the shared context. Zero-height
            // or absolutely positioned children leave them set for the next child.
            if (context.getAtTopOfPage())
            {
                context.setAtTopOfPage(BPD <= 0).setAtTopOfColumn(BPD <= 0);
            }
            else if (context.getAtTopOfColumn())
            {
                context.setAtTopOfColumn(BPD <= 0);
            }

            if (!child_level_obj.getIsAbsolutelyPositioned())
            {
                totalAcceptedBPD += BPD;
            }

            // A break-after on the child ends the loop and becomes the terminating break, even
            // when the child itself was committed.
            if (break_after != EBreakType.None)
            {
                terminating_break_type = break_after;
                break;
            }

            if (terminating_break_type != EBreakType.None)
            {
                break;
            }

            // Each child placed uses up one row of a pending rowspan requirement.
            if (rowspanInCellsNotYetSatisifed > 0)
            {
                rowspanInCellsNotYetSatisifed--;
            }

            // The orphan rule applies only to the leading run of line children; the first non-line
            // child turns it off for the rest of the block.
            if (widowsOrphansPreventSplit
                && !(child_level_obj is FFOLine))
            {
                widowsOrphansPreventSplit = false;
            }
        }

        // When a break ends the region, the last solution added is tagged with the break type and
        // no split of a further child is attempted.
        if (terminating_break_type != EBreakType.None)
        {
            if (sol != null && sol.getSubSolutionCount() > 0)
            {
                sol.SubSolutions.last().terminating_break_type =
                    terminating_break_type;
            }
            return;
        }

        // Full-block-children split was incomplete; try to split the child
        // that doesn't fully fit on this page.
        if (adaptor.getChildElementsSize()
            > remaining_blocks_before + remaining_objects.size())
        {
            int remainingBlocksInBlock =
                remaining_blocks_before + remaining_objects.size();
            child_level_obj = (BlockOrInlineLevelNode)adaptor.getChildElementAt(
                remainingBlocksInBlock);
            if (!adaptor.getTypeCannotBeSplit(child_level_obj))
            {
                if (!adaptor.shouldTryAndSplitRow(
                    rc,
                    remaining_blocks_before,
                    remaining_objects.size(),
                    mps,
                    context))
                {
                    // not well defined, so safest not to proceed
                }
                else if (!(child_level_obj is SupportsPartialSolutions))
                {
                    Logger.getLogger().info(
                        $"{child_level_obj.GetType().Name} does not support "
                        + "SupportsPartialSolutions");
                }
                else
                {
                    SupportsPartialSolutions obj =
                        (SupportsPartialSolutions)child_level_obj;

                    GetAreaContext ac = new GetAreaContext(context);
                    // The child gets the room left after every visited child, pending ones
                    // included. For example, mps 10000 with 8000 accepted leaves 2000.
                    ac.setMps(mps - totalAcceptedBPD);

                    if (child_level_obj is FOTableRow)
                    {
                        // table_row may contain a cell with
                        // display_align 'bottom', so space is needed as 'at
                        // top of' when second split is done
                        ac.reduceMpsBy(
                            child_level_obj.getAdditionalCostIfLastElementOnPage(
                                atTopOfRegion));
                    }

                    ac.setAtTopOfPage(context, sol);
                    ac.parent = block;

                    adaptor.populateWidowOrphanValues(ac);

                    // The prefix holds the committed and pending children, so the split piece of
                    // the child follows them in the same region.
                    FSolution sol4 = adaptor.getClassSpecificSolution();
                    sol4.addFullyAcceptedBlocks(
                        adaptor,
                        remaining_blocks_before);
                    sol4.addFullyAcceptedBlocks(
                        remaining_objects,
                        remaining_objects.size());

                    // When any child precedes it in the prefix, the split child is not at the top
                    // of the page.
                    if (remaining_blocks_before
                        + remaining_objects.size() > 0)
                    {
                        ac.setAtTopOfPage(false);
                    }

                    obj.getPartialSolutions(
                        rc,
                        stack,
                        sol4,
                        ac,
                        current_column_number);
                    // The prefix is added only if the child could produce at least one partial
                    // solution; otherwise this block gains no split solution here.
                    if (sol4.getSubSolutionCount() > 0)
                    {
                        int remainingBPDInHeaders = 0;
                        if (!headersAreFixed
                            && !alwaysUseSplitCode
                            && child_level_obj is FOTableRow)
                        {
                            FOTableRow row =
                                (FOTableRow)child_level_obj;
                            int prevHeader = 0;
                            int prevFooter = 0;
                            if (remainingBlocksInBlock > 0)
                            {
                                FOTableRow prevRow =
                                    (FOTableRow)adaptor.getChildElementAt(
                                        remainingBlocksInBlock - 1);
                                prevHeader = prevRow.getPrevailingHeaderHeight();
                                prevFooter = prevRow.getPrevailingFooterHeight();
                            }
                            int curHeader = row.getPrevailingHeaderHeight();
                            remainingBPDInHeaders = row.getPrevailingFooterHeight()
                                + curHeader - prevHeader + prevFooter;
                        }
                        sol.addChild(sol4);
                        context.setAtTopOfPage(false);
                    }
                }
            }
        }
    }

    private static void setLeadingTrailingFlagsOnHead(
        ObjectWithAttributes block,
        ObjectWithAttributes head)
    {
        // The head of a block that was already split continues an earlier piece, so it is marked
        // middle; a first split is marked head.
        if (block.getHasBeenSplit())
        {
            head.setPart(EPart.middle);
        }
        else
        {
            head.setPart(EPart.head);
        }
    }

    /// <summary>
    /// Executes a simple split: moves fully-accepted child blocks out of the
    /// adaptor into the head, then splits the first partially-accepted child.
    /// </summary>
    private bool performSimpleSplit(
        FRenderingContext rc,
        AreaStack stack,
        FORegion region,
        FSolution best,
        SolutionHelperAdaptor adaptor,
        ExtendedList regionUnpositionedBlocks,
        BlockLevelNode head,
        int current_column_number)
    {
        // Returns true only when the first partially accepted child produced a piece for the head.
        bool did_split_inline = false;
        // Takes children from the front of the adaptor, one for each fully accepted block in the
        // solution, and stops early if the adaptor runs out. This relies on the accepted blocks
        // being the leading children in order.
        for (int i = 0;
             !adaptor.empty()
             && i < best.FullyAcceptedBlocksCollection.size();
             i++)
        {
            ObjectWithAttributes myob = adaptor.remove_first();
            adaptor.addChildElementToHeadElement(head, myob);
            myob.setParent(head);
            if (adaptor.updateUnpositionedBlockList())
            {
                regionUnpositionedBlocks.remove(myob);
            }
        }

        // The first sub-solution describes the child now at the front, the one after those moved.
        // Only block-level children are split; the piece for this region joins the head, and the
        // remainder stays in the adaptor.
        if (best.getSubSolutionCount() > 0)
        {
            FSolution sol2 = best.SubSolutions.first();
            ObjectWithAttributes myob = adaptor.first();
            if (myob is BlockLevelNode)
            {
                BlockLevelNode split_it = ((BlockLevelNode)myob).split(
                    rc,
                    stack,
                    region,
                    sol2,
                    regionUnpositionedBlocks,
                    current_column_number);
                if (split_it != null)
                {
                    adaptor.addChildElementToHeadElement(
                        head,
                        split_it);
                    split_it.setParent(head);
                    did_split_inline = true;
                }
            }
        }
        return did_split_inline;
    }

    /// <summary>
    /// Layout manager for vertical layout (BPD): creates a new head object
    /// and delegates the actual split to the appropriate adaptor methods.
    /// </summary>
    public BlockLevelNode splitForVerticalLayout(
        FRenderingContext rc,
        AreaStack stack,
        FORegion region,
        FSolution best,
        SolutionHelperAdaptor adaptor,
        ExtendedList regionUnpositionedBlocks,
        int current_column_number)
    {
        ObjectWithAttributes block = adaptor.getBlock();
        bool did_split_inline = false;

        // The head is created and marked before any child is moved into it, so moved children
        // attach to an initialised head.
        BlockLevelNode head_node = adaptor.createObjectOfSameClass(rc);
        head_node.InitialiseHead(block);
        setLeadingTrailingFlagsOnHead(block, head_node);

        // Both branches perform the same simple split.
        if (block is FOBlock)
        {
            did_split_inline = this.performSimpleSplit(
                rc,
                stack,
                region,
                best,
                adaptor,
                regionUnpositionedBlocks,
                head_node,
                current_column_number);
        }
        else
        {
            did_split_inline = this.performSimpleSplit(
                rc,
                stack,
                region,
                best,
                adaptor,
                regionUnpositionedBlocks,
                head_node,
                current_column_number);
        }

        if (head_node != null)
        {
            // Footnotes are moved first, then floats are removed for reference-area heads, and
            // finally the adaptor's own post-split processing runs with the inline-split result.
            adaptor.moveFootnotes(head_node);
            adaptor.postSplitFloatRemoval(rc, stack, region, head_node);
            adaptor.postSplitProcessing(
                rc,
                stack,
                region,
                head_node,
                did_split_inline,
                current_column_number);
        }

        return head_node;
    }

    /// <summary>
    /// Builds an FSolution for a horizontally-laid-out block (table row,
    /// table-and-caption, list item).
    /// Each child cell/area is added as a fully-accepted block, creating
    /// a sub-solution that describes whether the child fits entirely.
    /// </summary>
    public void createPartialSolutionsForHorizontalLayout(
        FRenderingContext rc,
        AreaStack stack,
        FSolution sol,
        GetAreaContext context,
        SolutionHelperAdaptor adaptor,
        int current_column_number)
    {
        ObjectWithAttributes block = adaptor.getBlock();
        adaptor.preprocess();

        // Planning stops at once for an empty block, or when the adaptor reports that some child
        // cannot be split.
        if (adaptor.empty())
        {
            return;
        }

        if (!adaptor.getAllElementsCanBeSplit(rc, context))
        {
            return;
        }

        {
            // All side-by-side children share one child context with the full mps, because each
            // child starts at the same block-progression position.
            int mps = context.getMps();
            GetAreaContext ac = new GetAreaContext(context);
            ac.setMps(mps);
            ac.setAtTopOfPage(context, sol);
            FSolution best_col_sol = adaptor.getClassSpecificSolution();
            ExtendedList<BlockLevelNode> cells = new ExtendedList<BlockLevelNode>();

            // Only table rows (their cells), horizontal table-and-caption (caption, then table)
            // and list items (label, then body) are supported. Any other block type throws.
            if (block is FOTableRow)
            {
                foreach (FOTableCell cell in ((FOTableRow)block).getCells())
                {
                    cells.push_back(cell);
                }
            }
            else if (block is FOTableAndCaption_Horizontal)
            {
                FOTableAndCaption_Horizontal me =
                    (FOTableAndCaption_Horizontal)block;

                FOTableCaption caption = me.getCaption();
                FOTable table = me.getTable();
                if (caption != null)
                {
                    cells.push_back(caption);
                }
                if (table != null)
                {
                    cells.push_back(table);
                }
            }
            else if (block is FOListItem)
            {
                FOListItem me = (FOListItem)block;
                FOListItemLabel label = me.getLabel();
                FOListItemBody body = me.getBody();
                if (label != null)
                {
                    cells.push_back(label);
                }
                if (body != null)
                {
                    cells.push_back(body);
                }
            }
            else
            {
                throw new IbexException(
                    "access to horizontal children failed");
            }

            // Every child must yield at least one solution. If any child that is too tall or
            // contains a break cannot be split, the method returns, and nothing is added to sol.
            foreach (BlockLevelNode n in cells)
            {
                int bpd = n.allocation_block_progression_dimension;
                int countBefore = best_col_sol.getSubSolutionCount();
                // A child that fits within mps and has no page or column break inside gets a
                // whole-element solution ending at its offset plus its BPD. For example, an offset
                // of 400 and a BPD of 600 give 1400.
                if (bpd <= ac.getMps())
                {
                    bool at_top_of_page = context.getAtTopOfPage();
                    bool at_top_of_column = context.getAtTopOfColumn();

                    if (FPositionAndSplitHelper
                        .containsChildrenWithPageOrColumnBreaks(
                            rc,
                            n,
                            at_top_of_page,
                            at_top_of_column)
                        == EBreakType.None)
                    {
                        FSolution partial_col_sol =
                            adaptor.getClassSpecificSolutionForChild(n);
                        partial_col_sol.setCumulativeBPD(
                            n.getCumulativeOffsetFromRegionV(stack) + bpd,
                            false);
                        partial_col_sol.AcceptEntireElement = true;
                        partial_col_sol.addFullyAcceptedBlock(n);
                        best_col_sol.addChild(partial_col_sol);
                    }
                    else
                    {
                        // A child that fits but contains a break is split by recursion. The child
                        // is accepted only if the count of sub-solutions grew.
                        n.getPartialSolutions(
                            rc,
                            stack,
                            best_col_sol,
                            ac,
                            current_column_number);
                        if (best_col_sol.getSubSolutionCount() > countBefore)
                        {
                            continue;
                        }

                        return;
                    }
                }
                else
                {
                    // A child taller than mps must split itself. If it adds no sub-solution, the
                    // whole horizontal block is left without a solution.
                    n.getPartialSolutions(
                        rc,
                        stack,
                        best_col_sol,
                        ac,
                        current_column_number);
                    if (best_col_sol.getSubSolutionCount() <= countBefore)
                    {
                        return;
                    }
                }
            }

            // Reached only when every child contributed, so the combined column solution describes
            // a split of all side-by-side children together.
            sol.addChild(best_col_sol);
        }
    }

    /// <summary>
    /// Layout manager for horizontal layout (IPD): creates the head object
    /// and walks sub-solutions to split each child in turn.
    /// </summary>
    public BlockLevelNode splitForHorizontalLayout(
        FRenderingContext rc,
        AreaStack stack,
        FORegion region,
        FSolution best,
        SolutionHelperAdaptor adaptor,
        ExtendedList regionUnpositionedBlocks,
        int current_column_number)
    {
        ObjectWithAttributes block = adaptor.getBlock();
        BlockLevelNode head_node = adaptor.createObjectOfSameClass(rc);
        head_node.InitialiseHead(block);
        setLeadingTrailingFlagsOnHead(block, head_node);

        bool did_split_inline = false;

        if (best.getSubSolutionCount() > 0)
        {
            // Every child is cast to BlockLevelNode. A child without a sub-solution in best is
            // skipped and gets no piece in the head.
            for (int i = 0; i < adaptor.getChildElementsSize(); i++)
            {
                BlockLevelNode node = (BlockLevelNode)adaptor.getChildElementAt(i);
                FSolution subsol = best.getSubsolutionFor(node);
                if (subsol != null)
                {
                    // A table cell accepted whole is moved into the head as is. A new cell
                    // initialised from it then takes its place in the adaptor as the continuation.
                    if (subsol.AcceptEntireElement
                        && subsol is TableCellSplittingSolution)
                    {
                        // optimisation to prevent new factory type
                        ObjectWithAttributes myob = node;
                        adaptor.addChildElementToHeadElement(
                            head_node, myob);
                        FOTableCell cell = (FOTableCell)new SolutionHelperAdaptor_FOTableCell(
                            (FOTableCell)node).createObjectOfSameClass(rc);
                        cell.InitialiseHead(node);
                        adaptor.replace(node, cell);
                    }
                    else
                    {
                        // Any other child is split with its own sub-solution, and the returned
                        // piece becomes that child's part of the head.
                        ObjectWithAttributes split_it = node.split(
                            rc,
                            stack,
                            region,
                            subsol,
                            regionUnpositionedBlocks,
                            current_column_number);
                        adaptor.addChildElementToHeadElement(
                            head_node, split_it);
                    }
                }
            }
        }

        if (head_node != null)
        {
            // Unlike the vertical split, no float removal runs here, and the inline-split flag
            // passed on is always false.
            adaptor.moveFootnotes(head_node);
            adaptor.postSplitProcessing(
                rc,
                stack,
                region,
                head_node,
                did_split_inline,
                current_column_number);
        }

        return head_node;
    }

    /// <summary>
    /// Collects the objects being split in depth-first order, parent before children, starting at
    /// the given solution.
    /// </summary>
    private ExtendedList getListOfSplitObjectsFromSolution(
        FSolution sol)
    {
        ExtendedList objects = new ExtendedList<object>();
        getListOfSplitObjectsFromSolution(sol, objects);
        return objects;
    }

    private void getListOfSplitObjectsFromSolution(
        FSolution sol,
        ExtendedList list)
    {
        // Subtrees that accept nothing, or that accept a whole element, contain no split objects
        // and are not searched.
        if (sol.AcceptNothing)
        {
            return;
        }

        if (sol.AcceptEntireElement)
        {
            return;
        }

        object object_being_split = sol.getBlockBeingSplit();
        // A node with no block being split contributes nothing, and its sub-solutions are not
        // searched either.
        if (object_being_split != null)
        {
            // The block is listed only if its solution accepts something, either sub-solutions or
            // fully accepted blocks. Its sub-solutions are searched in either case.
            if (sol.getSubSolutionCount() > 0
                || !ExtendedList<ObjectWithAttributes>.empty(
                    sol.FullyAcceptedBlocksCollection))
            {
                list.push_back(object_being_split);
            }

            ExtendedList<FSolution> sub_sols = sol.SubSolutions;
            if (!ExtendedList<FSolution>.empty(sub_sols))
            {
                foreach (FSolution child_sol in sub_sols)
                {
                    this.getListOfSplitObjectsFromSolution(
                        child_sol,
                        list);
                }
            }
        }
    }
}
