/*
 * Lays out one span of a flow on a page and picks where to break it. The helper builds span
 * reference areas (SRAs) under the stack's sub-region and normal-flow reference areas (NRAs) under
 * the stack's current SRA. Step1_Format positions a list of blocks inside the stack's current NRA.
 * Step2_GenerateSolutions turns that NRA into a set of candidate break solutions, retrying with
 * different heights for keeps and floats. The evaluator scores and picks a solution, and
 * splitAtBestSolution cuts the NRA at it, pushing the remaining blocks to overflow. Attempt pairs
 * a page solution with footnote scores so getBestAttempt can compare candidate pages.
 */
namespace ibex4.formatters
{
    using System;
    using System.Collections.Generic;
    using ibex4.collections;
    using ibex4.constants;
    using ibex4.destinations.pdf;
    using ibex4.formattingobjects;
    using ibex4.formattingobjects.tables;
    using ibex4.interfaces;
    using ibex4.layout;
    using ibex4.logging;
    using ibex4.logical;
    using ibex4.regions;
    using ibex4.renderer;
    using ibex4.utils;
    using ibex4.visitors;

    /// <summary>
    /// Holds the solution evaluator and the column-break flag. The flag is written by one call and
    /// read by the next, so one instance carries state between its method calls.
    /// </summary>
    internal class FormatHelper
    {
        /// <summary>
        /// Scores and trims solutions for ChooseBestSolutionInTree, CalculateScores and trim.
        /// </summary>
        FSolutionEvaluator m_solutionEvaluator = new FSolutionEvaluator();
        /// <summary>
        /// Sets the SRA's allocation and content top and left offsets and block-progression
        /// dimensions to zero, and copies both inline widths from the main reference area. The SRA
        /// therefore starts as a zero-height strip as wide as its parent, and its height is filled
        /// in later when it recalculates its own block-progression dimension.
        /// </summary>
        private void setSRAPositionFromMRA(FSpanReferenceArea sra, SubRegion main_reference_area)
        {
            sra.allocation_offset_top_edge = 0;
            sra.allocation_offset_left_edge = 0;
            sra.allocation_block_progression_dimension = 0;
            sra.allocation_ipd = main_reference_area.allocation_ipd;

            sra.content_offset_top_edge = 0;
            sra.content_offset_left_edge = 0;
            sra.content_block_progression_dimension = 0;
            sra.content_ipd = main_reference_area.content_ipd;
        }

        /// <summary>
        /// Creates a full-width SRA under the stack's sub-region and appends it as that
        /// sub-region's last child. Area fields and colours are copied from the sub-region before
        /// the position is reset to zero offsets and zero height.
        /// </summary>
        public FSpanReferenceArea  createSRA_All(FRenderingContext rc, AreaStack stack)
        {
            // There should always be one span reference area with the full width of the page
            FORegion current_region = stack.getRegion();
            SubRegion  main_reference_area = stack.getSubRegion();
            FSpanReferenceArea sra = new FSpanReferenceArea_All(rc);
            sra.setAreaFieldsAndColorsFrom(main_reference_area, true, false).setParent(main_reference_area);
            // With ParentObject as the transform basis, the zero offsets set next are measured
            // from the main reference area, not from the page.
            sra.transform_basis = ETransformationBasis.ParentObject;
            setSRAPositionFromMRA(sra, main_reference_area);
            main_reference_area.push_back(sra);
            return sra;
        }

        /// <summary>
        /// Builds an area of type FSpanReferenceArea_None the same way createSRA_All builds a
        /// full-width span: same copied fields, same parent-relative zero position, appended last
        /// to the sub-region.
        /// </summary>
        public FSpanReferenceArea_None createSRA_None(FRenderingContext rc, AreaStack stack)
        {
            // This is for a span="none" area created interspersed between larger width partitions on a multicolumn page
            FORegion current_region = stack.getRegion();
            SubRegion  main_reference_area = stack.getSubRegion();
            FSpanReferenceArea_None sra = new FSpanReferenceArea_None(rc);
            sra.setAreaFieldsAndColorsFrom(main_reference_area, true, false).setParent(main_reference_area);
            sra.transform_basis = ETransformationBasis.ParentObject;
            setSRAPositionFromMRA(sra, main_reference_area);

            main_reference_area.push_back(sra);
            return sra;
        }

        /// <summary>
        /// Creates an NRA as wide as the stack's current SRA, with zero height and zero offsets. It
        /// takes attributes from the current flow when there is one, is tagged with the given
        /// column number, and is appended as the SRA's last child.
        /// </summary>
        public NormalFlowReferenceArea createNRA(FRenderingContext rc, AreaStack stack, int colno)
        {
            FSpanReferenceArea sra = stack.getSpanReferenceArea();

            NormalFlowReferenceArea nra = new NormalFlowReferenceArea(rc);
            nra.setAreaFieldsAndColorsFrom(sra, true, false).setParent(sra);
            nra.transform_basis = ETransformationBasis.ParentObject;

            nra.allocation_offset_top_edge = 0;
            nra.allocation_offset_left_edge = 0;
            nra.allocation_block_progression_dimension = 0;
            nra.allocation_ipd = sra.allocation_ipd;

            // Rotation is reset to zero so the NRA's content is not turned relative to the SRA,
            // whatever the copy above brought over.
            nra.content_rotation_ccw_degrees = 0;
            nra.content_offset_top_edge = 0;
            nra.content_offset_left_edge = 0;
            nra.content_block_progression_dimension = 0;
            nra.content_ipd = sra.content_ipd;

            // Add attributes from current flow
            AbstractFlowOrStaticContent current_flow = rc.getCurrentFlowOrStaticContent();
            // With no current flow or static content, the NRA keeps only the fields copied from
            // the SRA.
            if (current_flow != null)
            {
                nra.appendAttributesFrom(current_flow);
            }
            nra.setColumnNumber(colno);
            sra.push_back(nra);
            return nra;
        }

        /// <summary>
        /// Returns true when the main region still holds unpositioned footnotes after layout. If
        /// there were none to begin with, it returns false without laying anything out.
        /// </summary>
        public bool LayoutFootnotesIfAny(FRenderingContext rc, AreaStack stack, ExtendedList<FOFootnoteBody> pendingFootnotesGoHere, int min_y_for_anchors)
        {
            FORegion main_region = stack.getRegion();


            // Footnotes whose anchors are not on this page or an earlier one are first moved into
            // pendingFootnotesGoHere. This keeps a footnote from being laid out on a page before
            // its anchor appears.
            if (main_region.hasUnpositionedFootnotes())
            {
                // Check their first anchors occur on this page before rendering
                main_region.moveFootnotesToPendingIfAnchorNotOnThisOrPriorPage(rc, pendingFootnotesGoHere);

                main_region.LayoutFootnotes(rc, null, stack);
            }
            return main_region.hasUnpositionedFootnotes();
        }

        public FSolution ChooseBestSolutionInTree(FRenderingContext rc
                                                , int real_region_b_p_d
                                                , FORegion working_region
                                                , FSolutionSet Solutions
                                                , FormattingResult result_of_layout
                                                , bool updateScores = true
                                                )
        {
            // The evaluator both chooses the winner and, when updateScores is set, refreshes
            // scores. Trimming afterwards is skipped for a null result, because trim ignores null.
            FSolution best = m_solutionEvaluator.ChooseBest(rc, real_region_b_p_d, working_region, Solutions, updateScores);

            trim(best);

            return best;
        }

        /// <summary>
        /// Skips scoring and takes the solution appended last. With CreateSolutions' ordering, this
        /// is the base accept-nothing solution only when it is the set's sole entry. A null or
        /// empty set gives null.
        /// </summary>
        public FSolution ChooseLast(FRenderingContext rc
                                                , int real_region_b_p_d
                                                , FORegion working_region
                                                , FSolutionSet Solutions
                                                , FormattingResult result_of_layout
                                                , bool updateScores = true
                                                )
        {
            if (Solutions == null)
            {
                return null;
            }
            if (Solutions.Empty())
            {
                return null;
            }

            // Last() is reached only after the null and empty checks, so the set holds at least
            // one solution here.
            FSolution best = Solutions.Last();

            trim(best);

            return best;
        }

        public void CalculateScores(FRenderingContext rc
                                                , int real_region_b_p_d
                                                , FORegion working_region
                                                , FSolutionSet Solutions
                                                , FormattingResult result_of_layout
                                                )
        {
            // Works out whether the page is over-constrained before scoring, because the evaluator
            // scores differently depending on that flag. This method only updates scores and
            // chooses nothing.
            bool overconstrained = FSolutionEvaluator.IsPageOverConstrained(Solutions);

            m_solutionEvaluator.CalculateScores(rc, real_region_b_p_d, working_region, Solutions, overconstrained);
        }

        /// <summary>
        /// Places the SRA below whatever the main reference area already holds. For example, if the
        /// sub-region's cumulative block-progression dimension is 20000, the SRA is positioned at y
        /// 20000, x 0.
        /// </summary>
        public void positionSRA(FRenderingContext rc, AreaStack stack, FSpanReferenceArea sra)
        {
            // The SRA must be in the right place so that column layout occurs correctly
            // It may not end up in the final page but that doesn't matter a lot

            FORegion current_region = stack.getRegion();
            SubRegion main_reference_area = stack.getSubRegion();

            // Read before positioning, so the SRA's y is the stacked height of the earlier
            // children, taken as it stood when this call began.
            int cumulative_block_progression_dimension_before = main_reference_area.cumulative_block_progression_dimension;

            int xoffset = 0;
            int yoffset = cumulative_block_progression_dimension_before;
            LayoutManager.PositionChildBlock(rc, stack, sra,
                                    yoffset, // vertical_cumulative_block_progression_dimension,
                                    xoffset // horizontal_cumulative_ipd
                                    );
        }

        /// <summary>
        /// Pours blocks into the stack's current NRA in order, resolving spacing and positioning
        /// each one. It tracks the running height against availableInBlockProgressionDimension and
        /// stops after the first block that overflows. The result carries no_content for an empty
        /// list and overflow when a block did not fit.
        /// </summary>
        public FormattingResult  Step1_Format(FRenderingContext rc
                                  , AreaStack stack
                                  , ExtendedList<BlockLevelNode> blocks
                                  , int availableInBlockProgressionDimension
                                  , Spacing spacing
                                  , int sra_number
                                  , int current_column_number_zerobased
                                  )
        {
            // The flags stay false unless set below, so a fully fitting list returns with both
            // overflow and no_content false.
            FormattingResult result_of_layout = new FormattingResult();

            if (ExtendedList<BlockLevelNode>.empty(blocks))
                result_of_layout.no_content = true;

            FORegion current_region = stack.getRegion();
            SubRegion main_reference_area = stack.getSubRegion();
            FSpanReferenceArea sra = stack.getSpanReferenceArea();
            NormalFlowReferenceArea nra = stack.getNormalFlowReferenceArea(false);

            int i0 = 0;

            // Running y inside the NRA: the sum of space_before plus allocation height for every
            // in-flow block accepted so far. Absolutely positioned blocks never add to it.
            int current_cumulative_height = 0;

            // The previous accepted in-flow block. Spacing uses it to resolve the gap to the next
            // block; it is null for the first block, and update is told so through its third
            // argument.
            BlockLevelNode last_block_in_prior_nra_in_same_column = null;

            while (!result_of_layout.overflow && blocks != null && i0 < blocks.size())
            {
                BlockLevelNode block = blocks.getAt(i0);

                // Traits are computed before spacing and position are read below, because those
                // reads depend on them.
                block.calcTraits();

                // Both spaces are reset so values from an earlier format pass over the same block
                // do not leak into this one.
                block.space_after = 0;
                block.space_before = 0;

                // The block joins the NRA before its fit is known. An overflowing block therefore
                // stays in the NRA, and a later split decides where it breaks.
                nra.push_back(block);

                // Get the positioned size of the block
                bool IsAbsolutelyPositioned = block.getIsAbsolutelyPositioned();
                int block_progression_dimension_limit = block.getBlockProgressionDimensionLimit();
                bool discard_overflow = block.getDiscardOverflow(rc);

                // Absolutely positioned blocks are placed at the current height with a fresh
                // Spacing. Their height is neither tested against the space left nor added to the
                // running total.
                if (IsAbsolutelyPositioned)
                {
                    // Only position children and don't ask for solutions
                    LayoutManager.PositionChildBlock(rc
                                                    , stack
                                                    , block
                                                    , current_cumulative_height
                                                    , current_column_number_zerobased
                                                    );
                    block.positionChildBlocks(rc, stack, block_progression_dimension_limit, discard_overflow, new Spacing(true), current_column_number_zerobased);
                    block.recalculateOwnBlockProgressionDimension(rc);
                }
                else
                {
                    if (!result_of_layout.overflow)
                    {
                        // Resolves the gap between the previous accepted block and this one; the
                        // result becomes this block's space_before.
                        spacing.update(last_block_in_prior_nra_in_same_column, block, last_block_in_prior_nra_in_same_column == null);
                        block.space_before = spacing.getResolvedSpace();

                        LayoutManager.PositionChildBlock(rc, stack, block, current_cumulative_height, current_column_number_zerobased);

                        // Children get a spacing context derived from this block. After they are
                        // laid out, the last child's space-after is absorbed back through
                        // absorbSpaceAfterFromLastChild.
                        Spacing spacing_for_child = spacing.spawnChild(block);

                        // A footnote body marked doNotReformat keeps its existing child layout;
                        // only its own position is updated.
                        bool do_recalculate = true;
                        if (block is FOFootnoteBody)
                        {
                            if (((FOFootnoteBody)block).doNotReformat)
                            {
                                do_recalculate = false;
                            }
                        }
                        if (do_recalculate)
                            block.positionChildBlocks(rc, stack, block_progression_dimension_limit, discard_overflow, spacing_for_child, current_column_number_zerobased);

                        spacing.absorbSpaceAfterFromLastChild(rc, spacing_for_child, block);

                        // if retain is set and it's the last block on the page - copy the space_after value from the
                        // last block
                        bool is_last_block = (i0 + 1) == blocks.size();

                        // Only the final block of the list may keep a space-after, and only when
                        // its conditionality is "retain". In that case space_after is set to the
                        // optimum value; otherwise it stays 0 from the reset above.
                        if (is_last_block)
                        {
                            string retain_style = block.@get(Ids.SPACE_AFTER).@get(Ids.CONDITIONALITY).getSpecifiedWithUnits();

                            if ("retain".Equals(retain_style))
                            {
                                block.space_after = block.@get(Ids.SPACE_AFTER).@get(Ids.OPTIMUM).getMps(block);
                            }
                        }

                        int child_allocation_block_progression_dimension = block.allocation_block_progression_dimension;
                        // Space still free in the NRA. Example: available 100000 with height 60000
                        // leaves 40000. A block with space_before 5000 and height 30000 fits, and
                        // the height becomes 95000. With a height of 38000 it needs 43000, so it
                        // goes to the overflow branch.
                        int available_block_progression_dimension = availableInBlockProgressionDimension - current_cumulative_height;

                        // When even the space before does not fit, overflow is set. The loop still
                        // advances i0 and then ends.
                        if (block.space_before > available_block_progression_dimension)
                        {
                            result_of_layout.overflow = true;
                        }
                        else if ((block.space_before + child_allocation_block_progression_dimension) <= available_block_progression_dimension)
                        {
                            if (!block.getIsAbsolutelyPositioned())
                            {
                                current_cumulative_height += block.space_before;
                                current_cumulative_height += child_allocation_block_progression_dimension;
                                last_block_in_prior_nra_in_same_column = block;
                            }
                        }
                        else
                        {
                            // A block that does not fit: in a limited region the region's
                            // visibility decides. Visible content is kept and the height is
                            // allowed past the available space, so later blocks continue to be
                            // laid out. Hidden content, or any overflow in an unlimited region,
                            // sets overflow and stops the loop.
                            if (current_region.getIsLimited())
                            {
                                Visibility visibility = current_region.getVisibility(rc);
                                if (visibility.visible)
                                {
                                    current_cumulative_height += block.space_before;
                                    current_cumulative_height += block.allocation_block_progression_dimension;
                                    last_block_in_prior_nra_in_same_column = block;
                                    // Warns only when visibility was inferred rather than set
                                    // explicitly, and only if content-overflow logging is enabled.
                                    if (!visibility.setExplicitly && rc.Settings.LogContentOverflow)
                                    {
                                        Logger.getLogger().warning("content overflow in region '" + current_region.getName() +
                                                                   "', content will be visible, set overflow='hidden' on region to discard content");
                                    }
                                }
                                else
                                {
                                    if (rc.Settings.LogContentOverflow)
                                    {
                                        Logger.getLogger().warning("content overflow in region '" + current_region.getName() +
                                                                   "', content will be discarded, set overflow='visible' on region to retain content");
                                    }
                                    result_of_layout.overflow = true;
                                }
                            }
                            else
                            {
                                result_of_layout.overflow = true;
                            }
                        }
                    }
                }
                i0++;
            }
            // The NRA and then the SRA heights are recomputed after the loop, so they include
            // every pushed block, including an overflowing last block.
            if (nra != null)
            {
                nra.recalculateOwnBlockProgressionDimension(rc);
            }
            if (sra != null)
            {
                sra.recalculateOwnBlockProgressionDimension(rc);
            }

            return result_of_layout;
        }

        /// <summary>
        /// Written by every getContainsChildrenWithPageOrColumnBreaks call and read by
        /// CreateSolutions right after that call. Its value always reflects the most recent search.
        /// </summary>
        bool _last_break_found_is_column_break = false;

        /// <summary>
        /// Runs a break-finding visitor over the block and returns whether a page break was found.
        /// If the block is not IVisitable, the unvisited visitor's answers are used.
        /// </summary>
        public bool getContainsChildrenWithPageOrColumnBreaks(FORegion region, ObjectWithAttributes block, bool at_top_of_page, int current_column_number)
        {
            ColumnOrPageBreakFindingVisitor get_column_or_page_break = new ColumnOrPageBreakFindingVisitor(region, at_top_of_page, current_column_number);

            if (block is IVisitable i)
            {
                i.accept(get_column_or_page_break);
            }

            // The column-or-page distinction is kept in a field because the method returns only
            // the page-break answer.
            _last_break_found_is_column_break = get_column_or_page_break.getBreakIsColumnBreak();

            return get_column_or_page_break.getFoundPageBreak();
        }

        /// <summary>
        /// Builds the candidate break points for the current NRA within available_b_p_d. Solution 0
        /// is always the accept-nothing base. The result is overflow when the space before cannot
        /// fit or the NRA crosses the region end. It is column_break or page_break when the NRA
        /// fits but contains a break, and it stays undefined when the NRA fits whole or none of
        /// these tests match.
        /// </summary>
        public (EOldFormatResult result, FSolutionSet Solutions) CreateSolutions(FRenderingContext rc, AreaStack stack, int available_b_p_d, bool at_top_of_page, bool at_top_of_column, int current_column_number, bool ignore_keeps = false)
        {
            FORegion region = stack.getRegion();
            FSpanReferenceArea sra = stack.getSpanReferenceArea();
            NormalFlowReferenceArea current_nra = stack.getNormalFlowReferenceArea(false);

            EOldFormatResult  format_result = EOldFormatResult.undefined;

            FSolutionSet Solutions = new FSolutionSet();

            // The base solution breaks before the NRA, so its Y is the NRA's offset from the
            // region. The evaluator can always fall back to putting nothing here.
            FSolution base_solution = new NormalFlowReferenceAreaSplittingSolution(current_nra);
            base_solution.setCumulativeBPD(current_nra.getCumulativeOffsetFromRegionV(stack), false);
            base_solution.AcceptNothing = true;
            base_solution.at_top_of_page = at_top_of_page;
            Solutions.Add(base_solution);

            // Content height is used for the fit test and for the Y of the accept-entire solution.
            int nra_height = current_nra.content_block_progression_dimension;
            // If the NRA's space before alone does not fit, only the base solution is returned,
            // with the result overflow.
            if (FPositionAndSplitHelper.spaceBeforeDoesNotFit(current_nra.space_before, available_b_p_d))
            {
                format_result = EOldFormatResult.overflow;
            }
            else if (region.getIsLimited()
                         || FPositionAndSplitHelper.blockFits(rc, region, nra_height, current_nra.space_before, available_b_p_d)
                         )
            {
                // A limited region, or an NRA that fits, is taken whole unless it holds a break.
                // With a break, partial solutions are gathered at the break points, and the result
                // says whether it was a column or a page break. Without one, a single
                // accept-entire solution is added at offset plus height, with keep strength 0.
                if (getContainsChildrenWithPageOrColumnBreaks(region, current_nra, at_top_of_page, current_column_number))
                {
                    // The context carries the available height and the top-of-page and
                    // top-of-column flags to the NRA's partial-solution search.
                    GetAreaContext get_area_context = new GetAreaContext(available_b_p_d, at_top_of_page, at_top_of_column);
                    FSolution subsolutions = new SpanReferenceAreaSplittingSolution(sra);
                    current_nra.getPartialSolutions(rc, stack, subsolutions, get_area_context, current_column_number);
                    if (subsolutions.getSubSolutionCount() > 0)
                    {
                        Solutions.AddRange(subsolutions.SubSolutions);
                    }

                    if (_last_break_found_is_column_break)
                    {
                        format_result = EOldFormatResult.column_break;
                    }
                    else
                    {
                        format_result = EOldFormatResult.page_break;
                    }
                }
                else
                {
                    FSolution solution = new NormalFlowReferenceAreaSplittingSolution(current_nra);
                    solution.AcceptEntireElement = true;
                    solution.KeepWithNextOrPrevStrength = 0;
                    solution.setCumulativeBPD(current_nra.getCumulativeOffsetFromRegionV(stack) + nra_height, false);
                    Solutions.Add(solution);
                }
            }
            else if (FPositionAndSplitHelper.blockCrossesEndOfRegion())
            {
                // The NRA runs past the region end, so its partial split points are gathered. The
                // SRA solution serves only as a container; its sub-solutions are flattened into
                // the returned set.
                FSolution subsolutions = new SpanReferenceAreaSplittingSolution(sra);
                GetAreaContext get_area_context = new GetAreaContext(available_b_p_d, at_top_of_page, at_top_of_column);
                current_nra.getPartialSolutions(rc, stack, subsolutions, get_area_context, current_column_number);
                if (subsolutions.getSubSolutionCount() > 0)
                {
                    Solutions.AddRange(subsolutions.SubSolutions);
                }
                format_result = EOldFormatResult.overflow;
            }

            return (format_result, Solutions);
        }

        /// <summary>
        /// Returns true only when at least one solution has a positive Y and every such solution
        /// has a keep strength above 0. Zero-Y solutions are ignored. For example, Y/keep pairs
        /// 0/0, 5000/1, 9000/2 give true; adding 12000/0 gives false. A null set, or one whose
        /// solutions all have Y 0, gives false.
        /// </summary>
        private bool AllNonZeroSolutionsHaveKeeps(FSolutionSet Solutions)
        {
            if (Solutions == null)
            {
                return false;
            }

            // Guards the case where only zero-Y solutions exist, so such a set is not treated as
            // fully kept.
            bool atLeastOne = false;
            foreach (FSolution sol in Solutions)
            {
                if (sol.CumulativeBPD > 0)
                {
                    if (sol.KeepWithNextOrPrevStrength <= 0)
                    {
                        return false;
                    }
                    atLeastOne = true;
                }
            }

            return atLeastOne;
        }

        /// <summary>
        /// Generates solutions for the current NRA in three stages. First a plain pass with keeps
        /// promoted. Then, in a single-column region where every non-zero break is kept, extra
        /// passes at table-row and list-item bottoms. Finally, when floats are in use, a float
        /// check that can redo the whole pass with a smaller height.
        /// </summary>
        public (EOldFormatResult result, FSolutionSet Solutions) Step2_GenerateSolutions(FRenderingContext rc, AreaStack stack, int avail_b_p_d, bool at_top_of_page, bool at_top_of_column, int current_column_number, bool ignore_keeps)
        {
            FORegion main_region = stack.getRegion();

            if (main_region != null)
            {
                // The visitor is built from the region's height and column count and run over the
                // NRA before any solution is created, so CreateSolutions sees the NRA as the
                // visitor leaves it.
                FOverconstraintDeletingVisitor delete_visitor = new FOverconstraintDeletingVisitor(main_region.allocation_block_progression_dimension, main_region.getColumnCount());
                stack.getNormalFlowReferenceArea(false).accept(delete_visitor);
            }

            // The tuple holds the result code and the solution set. Both may be replaced by the
            // retries below.
            var solutions = CreateSolutions(rc, stack, avail_b_p_d, at_top_of_page, at_top_of_column, current_column_number, ignore_keeps);

            EOldFormatResult  result = solutions.result;
            FSolutionSet Solutions = solutions.Solutions;

            // Each solution applies its promote-if-all rule to its sub-solutions before the keep
            // test that follows.
            PromoteKeepValuesFromSubsolutionsIfAll(Solutions);

            FORegion actual_region = stack.getRegion();

            // ***********************
            // Retest generated solutions where Y value is less than the available height
            // but yet all solutions have keeps.

            if (actual_region != null && actual_region.getColumnCount() == 1)
            {
                // Only single-column regions get the Y-value retry. When it finds a usable height,
                // its result code replaces the current one and its solutions are appended after
                // the existing ones rather than replacing them.
                if (    AllNonZeroSolutionsHaveKeeps(Solutions)
                   )
                {
                    (bool bTestWholeNFRA, EOldFormatResult newresult, FSolutionSet Solutions2) = CreateAdditionalSolutionsFromYValues(rc
                                                                         , stack
                                                                         , avail_b_p_d
                                                                         , at_top_of_page
                                                                         , at_top_of_column
                                                                         , current_column_number
                                                                         , ignore_keeps
                                                                         );
                    // bTestWholeNFRA is false when no candidate height produced a set with an
                    // unkept break; the first pass is then kept unchanged.
                    if (bTestWholeNFRA)
                    {
                        result = newresult;
                        Solutions.AddRange(Solutions2);
                    }
                }
            }
            // Without floats, and likewise for a null or empty set or no region, the solutions are
            // returned as they stand.
            if (!rc.getFloatsUsed())
            {
                return (result, Solutions);
            }

            if (Solutions == null)
            {
                return (result, Solutions);
            }
            else if (Solutions.Empty())
            {
                return (result, Solutions);
            }
            if (actual_region == null)
            {
                return (result, Solutions);
            }

            // Now perform the floats test if floats are enabled
            // Assume current solution is ok, then check floats.

            int revised_avail_b_p_d = avail_b_p_d;
            // Set once a float anchored in some solution falls outside the region. It ends the
            // scan over solutions after the solution being checked.
            bool floats_required_retry_with_different_bpd = false;
            FSpanReferenceArea current_sra = (FSpanReferenceArea)stack.getReferenceArea();

            // Anchors seen across all solutions, so an anchor that appears in several solutions is
            // examined only once.
            ExtendedList<object> floatAnchorElements = new ExtendedList<object>();

            for (int n = 0; !floats_required_retry_with_different_bpd && n < Solutions.Count; n++)
            {
                FSolution current_solution = Solutions.GetAt(n);

                // Anchors reachable from this one solution, gathered by the visitor.
                ExtendedList<object> floatAnchorElements_Current = new ExtendedList<object>();
                FloatAnchorCollectorVisitor getFloats = new FloatAnchorCollectorVisitor(floatAnchorElements_Current);
                current_solution.accept(getFloats);

                if (!ExtendedList<object>.empty(floatAnchorElements_Current))
                {
                    ExtendedList<object> floats_which_require_this_bpd_added = new ExtendedList<object>();
                    foreach (IFloatAnchor anchor in floatAnchorElements_Current)
                    {
                        // Ensure we don't revisit this anchor
                        if (!floatAnchorElements.contains(anchor))
                        {
                            floatAnchorElements.push_back(anchor);

                            FOFloatBase _float = anchor.getFloat();
                            // Floats with the before style are not tested here; only other float
                            // styles can shrink the available height.
                            if (_float != null && (_float.getFloatStyle() != EFloatStyle.before))
                            {
                                // A float at least as tall as the region can never fit, so it only
                                // produces a warning and leaves the height unchanged.
                                if (_float.allocation_block_progression_dimension >= actual_region.allocation_block_progression_dimension)
                                {
                                    Logger.getLogger().warning("float at " + _float.getXMLLocation() + " is taller than containing region");
                                }
                                else
                                {
                                    // A float outside the region forces a retry. The revised
                                    // height is then derived from where its anchor's container
                                    // sits.
                                    bool Isinside = TransformationHelper.getElementIsInsideRegion(actual_region, _float); // NOTE: Slow

                                    if (actual_region != null && !Isinside)
                                    {
                                        // NOTE: problem here. This _float might not be the right one - we might need to find the largest float
                                        // on a page.
                                        floats_required_retry_with_different_bpd = true;
                                        ObjectWithAttributes owa = (ObjectWithAttributes)anchor;

                                        if (_float.getCumulativeRotationDegreesFromRegion() != 0)
                                        {
                                            floats_required_retry_with_different_bpd = true;
                                        }
                                        else
                                        {
                                            // The anchor's cumulative offset from the region minus
                                            // its own top offset, that is, where the anchor's
                                            // parent begins.
                                            int cumulativeOffsetV = owa.getCumulativeOffsetFromRegionV(null) - owa.allocation_offset_top_edge;
                                            if (cumulativeOffsetV == 0)
                                            {
                                                // When the parent starts at the region top, the
                                                // available height is capped at the float's own top
                                                // offset, provided that offset is positive.
                                                if (actual_region.allocation_block_progression_dimension > _float.allocation_block_progression_dimension)
                                                {
                                                    if (_float.allocation_offset_top_edge > 0)
                                                    {
                                                        revised_avail_b_p_d = Math.Min(revised_avail_b_p_d, _float.allocation_offset_top_edge);
                                                    }
                                                    else
                                                    {
                                                        floats_which_require_this_bpd_added.push_back(_float);
                                                    }
                                                }
                                            }
                                            // Caps the height at the parent's start so the page
                                            // ends before it. Example: available 200000 and an
                                            // offset of 150000 give 150000. Math.Min keeps the
                                            // smallest cap found so far.
                                            if (cumulativeOffsetV > 0)
                                            {
                                                revised_avail_b_p_d = Math.Min(revised_avail_b_p_d, cumulativeOffsetV);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // A changed height discards every earlier solution and regenerates once with the
            // revised height. The keep promotion and Y-value retry are not repeated for this set.
            if (revised_avail_b_p_d != avail_b_p_d)
            {
                // delete solutions 
                Solutions.Clear();

                // The regenerated pass treats the area as starting at the top of a page and
                // column, whatever the caller passed.
                bool at_top_of_page_1 = true;
                bool at_top_of_column_1 = true;
                var solutions_1 = CreateSolutions(rc, stack, revised_avail_b_p_d, at_top_of_page_1, at_top_of_column_1, current_column_number, ignore_keeps);
                result = solutions_1.result;
                Solutions = solutions_1.Solutions;
            }

            return (result, Solutions);
        }

        /// <summary>
        /// Applies the chosen break to the current NRA. Blocks that do not stay on this page are
        /// appended to overflow, which is left untouched when null. The SRA's height is then
        /// recomputed.
        /// </summary>
        public void splitAtBestSolution(FRenderingContext rc, AreaStack stack, ExtendedList<object> overflow, FSolution best, ExtendedList<BlockLevelNode> blocks, int current_column_number)
        {
            FORegion region = stack.getRegion();
            SubRegion main_reference_area = stack.getSubRegion();
            // Starts as the full block list. In the split case nra.split receives it, and whatever
            // it holds afterwards is appended to overflow.
            ExtendedList<object> overflow_blocks = new ExtendedList<object>(blocks);

            FSpanReferenceArea current_sra = stack.getSpanReferenceArea();
            NormalFlowReferenceArea nra = stack.getNormalFlowReferenceArea(false);

            // Removes the SRA's last child, which is the current NRA when createNRA appended it
            // last. It is then re-added whole, replaced by the page part of a split, or left out
            // entirely.
            current_sra.remove_last();

            // Accepting the whole NRA puts it back unchanged, and no block goes to overflow.
            if (best.AcceptEntireElement)
            {
                current_sra.push_back(nra);
                overflow_blocks.clear(); // clear all because we cant split this area up any further anyway, if we put some back in the overflow area
            }
            else
            {
                // Accepting nothing leaves the NRA off the page, so every block in the list goes
                // to overflow.
                if (best.AcceptNothing)
                {
                    if (null != overflow)
                    {
                        // NOTE: Either "overflow" has to empty at this point, or it has to be the "tail" of "blocks"
                        // If not, we've broken the IBEX pagination algorithm
                        if (!overflow_blocks.empty())
                        {
                            overflow.add_range(overflow_blocks);
                        }
                    }
                }
                else
                {
                    // NOTE: Need to distinguish here between splitting a table for example or splitting a block
                    // at a character
                    NormalFlowReferenceArea page_nra = (NormalFlowReferenceArea)nra.split(rc, stack, region, best, overflow_blocks, current_column_number);

                    current_sra.push_back(page_nra);

                    // NOTE: Either "overflow" has to empty at this point, or it has to be the "tail" of "blocks"
                    // If not, we've broken the IBEX pagination algorithm
                    if (null != overflow)
                    {
                        if (!overflow_blocks.empty())
                        {
                            overflow.add_range(overflow_blocks);
                        }
                    }
                }
            }
            // Recomputed last so the SRA's height reflects whichever child was put back.
            current_sra.recalculateOwnBlockProgressionDimension(rc);
        }

        /// <summary>
        /// Creates an NRA for one column. In a multi-column region it is offset to that column's x
        /// position and sized to the column width; otherwise it keeps the fields copied from the
        /// SRA. Its height starts at zero, and it is appended to the SRA only when add_to_sra is
        /// true.
        /// </summary>
        public NormalFlowReferenceArea createNRA_MultiColumn(FRenderingContext rc, AreaStack stack, int colno, bool add_to_sra)
        {
            // If the current region is multicolumn and the span reference area is
            // not the full width - create a sub-partition with just enough width for one column
            // The main column's normal flow reference area will be a child of the sub-partition
            FSpanReferenceArea sra = stack.getSpanReferenceArea();

            NormalFlowReferenceArea nra = new NormalFlowReferenceArea(rc);
            nra.setAreaFieldsAndColorsFrom(sra, true, false).setParent(sra);
            nra.transform_basis = ETransformationBasis.ParentObject;

            FORegion current_region = stack.getRegion();
            // In a single-column region no offset or width is set here; the values from
            // setAreaFieldsAndColorsFrom stay as they are.
            if (current_region.getIsMultiColumn())
            {
                // The value from getXOffsetForColumn becomes the NRA's left edge. For example, an
                // x offset of 170000 for colno places the NRA 170000 from the SRA's left edge.
                int block_progression_dimension_of_column = current_region.getXOffsetForColumn(colno);
                int allocation_ipd_for_column = current_region.getColumnWidth(false);

                nra.allocation_offset_left_edge = block_progression_dimension_of_column;
                nra.allocation_ipd = allocation_ipd_for_column;
                nra.content_ipd = nra.allocation_ipd;
            }

            // Add attributes from current flow
            AbstractFlowOrStaticContent current_flow = rc.getCurrentFlowOrStaticContent();
            if (current_flow != null)
            {
                nra.appendAttributesFrom(current_flow);
            }

            // Height is zeroed after the flow attributes are added, so the NRA always starts empty
            // in block direction.
            nra.allocation_block_progression_dimension = 0;
            nra.content_block_progression_dimension = 0;

            nra.setColumnNumber(colno);

            // With add_to_sra false the NRA is built but not attached as a child; its parent is
            // still set to the SRA.
            if (add_to_sra)
                sra.push_back(nra);

            return nra;
        }

        /// <summary>
        /// Returns the attempt with the highest page score plus footnote score. A later attempt
        /// replaces the current best only when strictly higher, so ties keep the earlier one; an
        /// empty list gives null. Example: 900+50=950 loses to 980+0=980.
        /// </summary>
        public Attempt getBestAttempt(ExtendedList<Attempt> possibles)
        {
            Attempt best = null;
            foreach (Attempt attempt in possibles)
            {
                if (best == null)
                {
                    best = attempt;
                }
                else if (best.pageSplitSolution.ScoreOverall + best.additional_score_for_foonotes < attempt.pageSplitSolution.ScoreOverall + attempt.additional_score_for_foonotes)
                {
                    best = attempt;
                }
            }
            return best;
        }

        /// <summary>
        /// Null-safe pass-through to the evaluator's trim; the same object is returned, so it can
        /// be used inline.
        /// </summary>
        public FSolution trim(FSolution solution)
        {
            if (solution != null)
            {
                m_solutionEvaluator.trim(solution);
            }
            return solution;
        }

        // ***************

        public FORegion buildLongRegion(FRenderingContext rc, FORegion region)
        {
            // Builds a one-column body region as tall as all columns of the given region stacked
            // end to end, and as wide as one column. Example: 3 columns of height 700000 give a
            // height of 2100000.
            FORegion longregion = new FORegionBody(rc, "long-region", ERegionType.Body, 1);
            // No reference to original region

            longregion.setParent(region.getParent()).setAreaFieldsAndColorsFrom(region, true, true);
            // Child areas are constructed before the main and footnote reference areas are fetched
            // and sized below.
            longregion.constructChildAreas(rc);

            // Total height is the per-column height multiplied by the column count.
            int total_height = region.allocation_block_progression_dimension * region.getColumnCount();
            longregion.allocation_block_progression_dimension = longregion.content_block_progression_dimension = total_height;
            longregion.allocation_ipd = longregion.content_ipd = region.getColumnWidth(false);

            MainReferenceArea regionMainReferenceArea = longregion.getMainReferenceArea();

            regionMainReferenceArea.setAreaFieldsAndColorsFrom(region.getMainReferenceArea(), true, false);
            regionMainReferenceArea.allocation_offset_top_edge = 0;
            regionMainReferenceArea.allocation_offset_left_edge = 0;
            regionMainReferenceArea.content_offset_top_edge = 0;
            regionMainReferenceArea.content_offset_left_edge = 0;
            // The main reference area fills the whole long region from offset zero, after its
            // other fields are copied from the original region's main area.
            regionMainReferenceArea.allocation_block_progression_dimension = regionMainReferenceArea.content_block_progression_dimension = longregion.allocation_block_progression_dimension;
            regionMainReferenceArea.allocation_ipd = regionMainReferenceArea.content_ipd = longregion.allocation_ipd;

            FootnoteReferenceArea regionFootnoteReferenceArea = longregion.getFootnoteReferenceArea();
            regionFootnoteReferenceArea.setAreaFieldsAndColorsFrom(region.getFootnoteReferenceArea(), true, false);
            regionFootnoteReferenceArea.allocation_block_progression_dimension = regionFootnoteReferenceArea.content_block_progression_dimension = total_height;
            // The footnote area takes the full stacked height. Its width comes from the original
            // region's full allocation width, not the column width used for the main area.
            regionFootnoteReferenceArea.allocation_ipd = regionFootnoteReferenceArea.content_ipd = region.allocation_ipd;
            return longregion;
        }

        /// <summary>
        /// Appends, in order, every block set after current_pos to overflow; the set at current_pos
        /// is left out. Example: with 4 sets and current_pos 1, sets 2 and 3 are appended.
        /// </summary>
        public void addAllRemainingSRASetsToOverflow(ExtendedList<ExtendedList<BlockLevelNode>> sra_sets, int current_pos, ExtendedList<object> overflow)
        {
            for (int j = current_pos + 1; j < sra_sets.size(); j++)
            {
                ExtendedList<BlockLevelNode> set = sra_sets.getAt(j);
                overflow.add_range(set);
            }
        }

        /// <summary>
        /// A visitor that collects every visited object of type T into Elements. Its overrides
        /// return false for visiting formatted elements and inline content, and null targets are
        /// skipped.
        /// </summary>
        public class GetTypeVisitor<T> : VisitorWithStack where T : class
        {
            public ExtendedList<T> Elements = new ExtendedList<T>();

            public override bool getVisitFormattedElements()
            {
                return false;
            }

            public override bool getVisitInlineContent()
            {
                return false;
            }

            /// <summary>
            /// Objects that are not of type T are ignored; only matches are added, in visiting
            /// order.
            /// </summary>
            public override void visit(ObjectWithAttributes Target)
            {
                if (Target == null)
                    return;

                {
                    if (Target is T)
                    {
                        Elements.Add(Target as T);
                    }
                }
            }
        }

        /// <summary>
        /// Runs each solution's promote-if-all step; a null set is ignored. This is the variant
        /// Step2_GenerateSolutions applies.
        /// </summary>
        private void PromoteKeepValuesFromSubsolutionsIfAll(FSolutionSet Solutions)
        {
            if (Solutions == null)
            {
                return;
            }

            foreach (FSolution Solution in Solutions)
            {
                Solution.PromoteKeepValuesFromSubsolutionsIfAll();
            }
        }

        /// <summary>
        /// Runs each solution's promote-if-any step; a null set is ignored. The Y-value retry uses
        /// this variant.
        /// </summary>
        private void PromoteKeepValuesFromSubsolutionsIfAny(FSolutionSet Solutions)
        {
            if (Solutions == null)
            {
                return;
            }

            foreach (FSolution Solution in Solutions)
            {
                Solution.PromoteKeepValuesFromSubsolutionsIfAny();
            }
        }

        /// <summary>
        /// Has each solution drop its sub-solutions that carry keeps; a null set is ignored.
        /// </summary>
        private void DeleteSubsolutionsWithKeeps(FSolutionSet Solutions)
        {
            if (Solutions == null)
            {
                return;
            }

            foreach (FSolution Solution in Solutions)
            {
                Solution.DeleteSubsolutionsWithKeeps();
            }
        }

        /// <summary>
        /// Has each solution set its Y to the largest of its sub-solutions; a null set is ignored.
        /// </summary>
        private void AssignYToMaxOfSubsolutions(FSolutionSet Solutions)
        {
            if (Solutions == null)
            {
                return;
            }

            foreach (FSolution Solution in Solutions)
            {
                Solution.AssignYToMaxOfSubsolutions();
            }
        }

        /// <summary>
        /// Adds the bottom edge, relative to the NFRA, of every element of type T found in it. The
        /// SortedSet keeps each value only once, in ascending order.
        /// </summary>
        private void CollectYValuesAtBottomOf<T>(NormalFlowReferenceArea NFRA, SortedSet<int> UniqueYValues) where T: ObjectWithAttributes
        {
            FormatHelper.GetTypeVisitor<T> FOTableRowVisitor = new GetTypeVisitor<T>();

            NFRA.accept(FOTableRowVisitor);

            foreach (T anRow in FOTableRowVisitor.Elements)
            {
                // The bottom is the top offset plus the allocation height. For example, a row at
                // 10000 with height 5000 gives 15000.
                int Ypos = anRow.getCumulativeOffsetFromNFRA_V() + anRow.allocation_block_progression_dimension;
                UniqueYValues.Add(Ypos);
            }
        }

        /// <summary>
        /// Retries solution generation with the available height set to each table-row and
        /// list-item bottom below available_b_p_d, starting with the largest. It returns true with
        /// the first set that still has a non-zero break without keeps. If none qualifies, it
        /// returns false, undefined and null.
        /// </summary>
        public (bool recalc, EOldFormatResult result, FSolutionSet Solutions) CreateAdditionalSolutionsFromYValues(FRenderingContext rc, AreaStack stack, int available_b_p_d, bool at_top_of_page
                                                 , bool at_top_of_column
                                                 , int current_column_number
                                                 , bool ignore_keeps
        )
        {
            NormalFlowReferenceArea NFRA = stack.getNormalFlowReferenceArea(false);

            // Bottoms from both element types go into one set, so a row and a list item ending at
            // the same Y are tried only once.
            SortedSet<int> UniqueYValues = new SortedSet<int>();

            CollectYValuesAtBottomOf<FOTableRow>(NFRA, UniqueYValues);
            CollectYValuesAtBottomOf<FOListItem>(NFRA, UniqueYValues);

            // Descending order tries the tallest usable height first. Values not below
            // available_b_p_d are skipped. Example: Y values 20000, 45000 and 80000 with 60000
            // available try 45000, then 20000.
            foreach (int UniqueYValue in UniqueYValues.Reverse())
                if (UniqueYValue < available_b_p_d)
                {
                    var solutions = CreateSolutions(rc, stack, UniqueYValue, at_top_of_page, at_top_of_column, current_column_number, ignore_keeps);
                    EOldFormatResult result = solutions.result;
                    FSolutionSet Solutions = solutions.Solutions;

                    // Keeps are promoted if any sub-solution has one, kept sub-solutions are
                    // deleted, and each Y is set to the largest remaining sub-solution before the
                    // keep test runs.
                    PromoteKeepValuesFromSubsolutionsIfAny(Solutions);
                    DeleteSubsolutionsWithKeeps(Solutions);
                    AssignYToMaxOfSubsolutions(Solutions);

                    if (!AllNonZeroSolutionsHaveKeeps(Solutions))
                    {
                        return (true, result, Solutions);
                    }
                }

            // No candidate height produced an unkept break, so the caller keeps its original
            // solutions.
            return (false, EOldFormatResult.undefined, null);
        }
    }

    /// <summary>
    /// One candidate page: the split solution for the main flow, the split for footnotes, footnote
    /// counts and the score adjustments that getBestAttempt adds up.
    /// </summary>
    internal class Attempt
    {
        public FSolution pageSplitSolution;
        public FSolution footnoteSplitSolution;
        public int footnotes_attempted;
        public int footnotes_which_fitted;
        public int additional_score_for_foonotes;
        public int reduction_in_score_for_orphan_anchors;
        /// <summary>
        /// Penalty charged for each anchor that DetectOrphanedAnchors finds without its footnote on
        /// the page.
        /// </summary>
        private int ORPHAN_FACTOR = 150;

        public int available_b_p_d;

        /// <summary>
        /// Charges 150 for each id the visitor reports in mutated that is not in
        /// footnotesIdsOnPage; a null list charges every id. Example: mutated {3, 7} with {3} on
        /// the page gives 150. The total is stored on the page solution and subtracted from its
        /// overall score.
        /// </summary>
        public void DetectOrphanedAnchors(FRenderingContext rc, MainReferenceArea mra, ExtendedList<int> footnotesIdsOnPage)
        {
            ExtendedList<int> anchorIds = new ExtendedList<int>();
            ExtendedList<int> mutated = new ExtendedList<int>();
            // The visitor fills anchorIds and mutated from the page solution; only mutated is used
            // for the penalty.
            IVisitor v = new GetFootnoteIdsInsideMainReferenceAreaWithKeepInfo(rc, mra, anchorIds, mutated);
            pageSplitSolution.accept(v);

            foreach (int id in mutated)
            {
                if (footnotesIdsOnPage == null || !footnotesIdsOnPage.Contains(id))
                {
                    reduction_in_score_for_orphan_anchors += ORPHAN_FACTOR;
                }
            }

            // Add this additional score to the page solution so that it correctly propagates in the tree
            pageSplitSolution.reduction_in_score_for_orphan_anchors = reduction_in_score_for_orphan_anchors;

            // The reduction field is not reset at the start, so the amount subtracted here
            // includes anything the field already held.
            this.pageSplitSolution.ScoreOverall -= reduction_in_score_for_orphan_anchors;
        }

        /// <summary>
        /// Combined score: the footnote score alone when there is no page solution, otherwise the
        /// page's overall score plus the footnote score.
        /// </summary>
        private int GetTotal()
        {
            if (pageSplitSolution == null)
            {
                return additional_score_for_foonotes;
            }
            return pageSplitSolution.ScoreOverall + additional_score_for_foonotes;
        }
    }
}
