/*
 * Lays out blocks in a multi-column region while reserving space at the foot of the region for
 * footnotes, by trying successive footnote counts. format first calls formatToLongRegion, which
 * lays the blocks out in one column of a long region and stores the clones that fall within its
 * height in _working_set_blocks. For each footnote count it shrinks the available depth by those
 * footnotes' height and formats a fresh region copy with the two-column subformatter. It then
 * scores the column solutions and keeps each scored attempt. The best attempt's depth drives the
 * final layout of the real region, after which footnotes are laid out and trimmed to the ones that
 * attempt fitted.
 */
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.collections;
using ibex4.layout;
using ibex4.regions;
using ibex4.visitors;
using ibex4.renderer;
using ibex4.interfaces;

namespace ibex4.formatters
{
   /// <summary>
   /// Lays out within a single 2-column region and allows footnotes to be
   /// placed within the 2-column region.
   /// 
   /// This class only addressed placing footnotes, and does not deal with
   /// floats or footers. Another class has to be used to get all of
   /// the features within the same class.
   /// </summary>
   internal class Formatter2ColFootnotes
   {
      // The master region height is used to decide how to score a
      // potential solution. Different platforms may score a
      // page layout as the best based on this criterion.
      private int _master_region_height;

      private FormatHelper _helper = null;

      private Formatter1ColNoFootnotes _subformatter_1col = null;

      private Formatter2ColNoFootnotes _subformatter_2col = null;

      /// <summary>
      /// Picks the best column solution for each footnote attempt in format.
      /// </summary>
      private FSolutionEvaluator mSolutionEvaluator = new FSolutionEvaluator();
      /// <summary>
      /// Written by formatToLongRegion and read again on every attempt in format, so format depends
      /// on that call running first.
      /// </summary>
      private ExtendedList<BlockLevelNode> _working_set_blocks = null;
      private ExtendedList<FSolution> _solution_set = new ExtendedList<FSolution>();

      public Formatter2ColFootnotes(int master_region_height)
      {
         _master_region_height = master_region_height;
         _helper = new FormatHelper();
         _subformatter_1col = new Formatter1ColNoFootnotes(_master_region_height);
         _subformatter_2col = new Formatter2ColNoFootnotes(_master_region_height);
      }

      /// <summary>
      /// Pushes the long region, its main reference area, a span-all SRA and column-0 NRA onto a
      /// stack derived from incoming_stack, so the one-column subformatter has full area context.
      /// It then formats the blocks into the long region's whole allocated depth.
      /// </summary>
      private FORegion formatToLongRegion(FRenderingContext rc, AreaStack incoming_stack, FORegion region, ExtendedList<BlockLevelNode> blocks)
      {
         FORegion long_region = _helper.buildLongRegion(rc, region);

         AreaStack stack = new AreaStack(incoming_stack, 2);
         stack
            .push(long_region)
            .push(long_region.getMainReferenceArea())
            ;

         FSpanReferenceArea sra = _helper.createSRA_All(rc, stack);
         stack.push(sra);

         NormalFlowReferenceArea nra = _helper.createNRA(rc, stack, 0);
         stack.push(nra);

         ExtendedList<object> overflow = new ExtendedList<object>();
         bool is_last_column_in_sra = true;
         bool at_top_of_page = true;
         bool at_top_of_column = true;
         int sra_number = 0, nra_number = 0;

         // Copies the region's unpositioned footnotes into the long region before formatting, so
         // format can later read their count and heights from long_region.
         long_region.getUnpositionedFootnoteBlocks().add_range(region.getUnpositionedFootnoteBlocks());
         FormattingResult result = _subformatter_1col.FormatScoreNocut(rc, // rc
            long_region, // region
            stack, // stack
            blocks, // blocks
            long_region.allocation_block_progression_dimension, // available_b_p_d
            new Spacing(true), // spacing
            overflow, // overflow
            false, // apply_after_spacing
            at_top_of_page, // at_top_of_page
            at_top_of_column, // at_top_of_column
            sra_number, // sra_number
            nra_number // nra_number
            );

         // Make working set
         _working_set_blocks = makeWorkingSet(stack, long_region, blocks);

         ExtendedList<FOFootnoteBody> pending_footnotes = new ExtendedList<FOFootnoteBody>();
         // Uses the same footnotes-cannot-split positioning trait as the final footnote layout in
         // format.
         _helper.LayoutFootnotesIfAny(rc, stack, pending_footnotes, (int) ETraitValue.position_anchored_within_block_container_footnotes_cannot_split);

         var footnotes_not_placed_yet = long_region.getUnpositionedFootnoteBlocks();
         ExtendedList<int> footnotes_might_fit = new ExtendedList<int>();
         if (footnotes_not_placed_yet != null && !footnotes_not_placed_yet.empty())
         {
            var chosen = footnotes_not_placed_yet.subset(new SelectorPendingFromPreviousPage());
            foreach (var f in chosen)
            {
               footnotes_might_fit.push_back(f.containingFootnote.getFootnoteNumber());
            }
         }

         return long_region;
      }

      /// <summary>
      /// Returns clones of the leading blocks whose cumulative offset from the region top is below
      /// the long region's allocated depth. Each clone is reparented to the first column of the
      /// first SRA. A null or empty list gives an empty result.
      /// </summary>
      private ExtendedList<BlockLevelNode> makeWorkingSet(AreaStack stack, FORegion long_region, ExtendedList<BlockLevelNode> blocks)
      {
         ExtendedList<BlockLevelNode> working_set = new ExtendedList<BlockLevelNode>();
         if (ExtendedList<BlockLevelNode>.empty(blocks))
         {
            return working_set;
         }

         // Sequentially choose blocks from "blocks" until we
         // get to the end of "long_region"
         NormalFlowReferenceArea nra = long_region.getMainReferenceArea().getSRA_first().getNFRA_first();
         foreach (BlockLevelNode block in blocks)
         {
            int _cum_ibpd = block.getCumulativeOffsetFromRegionV(null);
            // Example: with an allocation of 100000 and blocks at offsets 0, 40000 and 100000, the
            // first two are cloned. The loop stops at the third, so no later block is taken.
            if (_cum_ibpd >= long_region.allocation_block_progression_dimension)
            {
               break;
            }

            // Cloning keeps setParent from moving the caller's block into the long region's
            // column.
            BlockLevelNode b2 = (BlockLevelNode)block.Clone();
            b2.setParent(nra);
            working_set.push_back(b2);
         }

         return working_set;
      }

      /// <summary>
      /// Visits each SRA and each column NRA of the main reference area on top of the stack,
      /// pushing and popping each so that Step2_GenerateSolutions sees the current column.
      /// AttemptSolutions is cleared before each column's solutions are added, so afterwards it
      /// holds those of the last column visited.
      /// </summary>
      private void CalculateSolutionsAddToSet(FRenderingContext rc, AreaStack stack, int attempt_available_b_p_d,
         FSolutionSet AttemptSolutions, int current_column_number)
      {
         FORegion region = stack.getRegion();
         SubRegion main_ref_area = stack.getSubRegion();

         // Only the first column of the first SRA gets both flags true; they are cleared after
         // each column.
         bool is_first_sra = true;
         foreach (FSpanReferenceArea sra in main_ref_area)
         {
            bool is_first_column_in_sra = true;
            stack.push(sra);
            foreach (NormalFlowReferenceArea nra in sra)
            {
               stack.push(nra);
               FSolutionSet sols = _helper.Step2_GenerateSolutions(rc, stack, attempt_available_b_p_d, is_first_sra, is_first_column_in_sra, current_column_number, false).Item2;

               AttemptSolutions.Clear();
               AttemptSolutions.AddRange(sols);
               stack.pop();
               is_first_sra = false;
               is_first_column_in_sra = false;
            }
            
            stack.pop();
         }
      }

      public FormattingResult format(FRenderingContext rc, FORegion region, AreaStack incoming_stack, ExtendedList<BlockLevelNode> blocks,
         int available_b_p_d, Spacing spacing, ExtendedList<object> overflow, ExtendedList<FOFootnoteBody> pending_footnotes_go_here)
      {
         // Must come first: it fills _working_set_blocks and the long region's footnote list that
         // the attempt loop reads.
         FORegion long_region = formatToLongRegion(rc, incoming_stack, region, blocks);

         Spacing new_spacing = (Spacing)spacing.Clone();

         // Number of footnotes attempted
         ExtendedList<Attempt> attempts = new ExtendedList<Attempt>();

         ExtendedList<FOFootnoteBody> pending_footnotes_list = long_region.getUnpositionedFootnoteBlocks();
         var pages_might_fit_and_anchors_placed = new ExtendedList<int>();
         // Footnote numbers carried from the previous page whose anchors are already rendered;
         // every successful attempt starts its fitted list with them.
         if (pending_footnotes_list != null && !pending_footnotes_list.empty())
         {
            var chosen = pending_footnotes_list.subset(new SelectorPendingFromPreviousPageAndAnchorHasBeenRendered());
            foreach (var f in chosen)
            {
               pages_might_fit_and_anchors_placed.push_back(f.containingFootnote.getFootnoteNumber());
            }
         }

         // Runs from zero footnotes up to and including all pending ones. With three pending
         // footnotes that is four attempts (0, 1, 2, 3). A null list means no attempts at all.
         for (int attempt_numb = 0; pending_footnotes_list != null && attempt_numb <= pending_footnotes_list.size(); attempt_numb++)
         {
            int _total_height_of_footnotes = long_region.getHeightOfFootnotes(attempt_numb);
            // Example: a region depth of 600000 with 50000 of footnotes for this count leaves
            // 550000 for the columns.
            int attempt_available_b_p_d = region.allocation_block_progression_dimension - _total_height_of_footnotes;

            // Rebuilds fresh clones from the working set each time, so one attempt's layout does
            // not carry into the next.
            ExtendedList<BlockLevelNode> new_set =
               makeWorkingSet(incoming_stack, long_region, _working_set_blocks);

            // A new throwaway region per attempt, with the real region's column count, parent,
            // area fields and pending footnotes. The real region stays untouched until the final
            // layout.
            FORegion long_region_copy = new FORegionBody(rc, "working-set", ERegionType.Body, region.getColumnCount());
            long_region_copy.setParent(region.getParent())
               .setAreaFieldsAndColorsFrom(region, false, true);
            long_region_copy.constructChildAreas(rc);
            long_region_copy.getUnpositionedFootnoteBlocks().add_range(region.getUnpositionedFootnoteBlocks());

            MainReferenceArea mra = long_region_copy.getMainReferenceArea();
            mra.setAreaFieldsAndColorsFrom(region.getMainReferenceArea(), false, true);
            // Shrinking the main reference area is what leaves room for this attempt's footnotes.
            mra.allocation_block_progression_dimension = attempt_available_b_p_d;

            AreaStack stack = new AreaStack(incoming_stack, 2, long_region_copy);
            ExtendedList<object> attempt_overflow = new ExtendedList<object>();
            FormattingResult result = _subformatter_2col.format(rc, long_region_copy, stack, new_set,
               attempt_available_b_p_d, new Spacing(true), attempt_overflow);

            FSolutionSet AttemptSolutions = new FSolutionSet();

            // Pushed so that getSubRegion inside CalculateSolutionsAddToSet finds this main
            // reference area; popped straight after to keep the stack balanced.
            stack.push(long_region_copy.getMainReferenceArea());
            int current_column_number = 0;
            CalculateSolutionsAddToSet(rc, stack, attempt_available_b_p_d, AttemptSolutions, current_column_number);
            stack.pop();

            // A null choice means this footnote count produced no usable solution, and the attempt
            // is not recorded.
            FSolution sol = mSolutionEvaluator.ChooseBest(rc, _master_region_height, long_region_copy, AttemptSolutions, true);
            ExtendedList<int> footnote_ids_that_fitted = new ExtendedList<int>();
            ExtendedList<object> NotEmptyOverflow = new ExtendedList<object>();

            if (sol != null)
            {
               footnote_ids_that_fitted.add_range(pages_might_fit_and_anchors_placed);
               // Adds the ids of footnotes whose anchors sit inside the shrunk main reference area
               // to the carried-over ids.
               IVisitor footnote_ids_in = new GetFootnoteIdsInsideMainReferenceArea(rc, mra, footnote_ids_that_fitted);
               mra.accept(footnote_ids_in);

               sol.footnotes_attempted = attempt_numb;

               Attempt attempt = new Attempt();
               attempt.pageSplitSolution = sol;
               attempt.footnotes_attempted = attempt_numb;
               attempt.available_b_p_d = attempt_available_b_p_d;

               // Raises the attempt's fitted count and score based on the footnote ids that fitted
               // and the master region height.
               FSolutionEvaluator.increaseFittedCountAndScoreOfSolutionWithFootnotes(attempt, long_region_copy,
               footnote_ids_that_fitted, attempt_numb, long_region.getFootnoteReferenceArea(),
               _master_region_height);

               attempts.push_back(attempt);
            }
         }


         // Null when no footnote count produced a solution.
         Attempt best_attempt = _helper.getBestAttempt(attempts);
         FormattingResult final_result = null;

         if (best_attempt == null)
         {
            // We probably don't have anchors, so
            // try an un-adjusted format (for an empty page)
            final_result = _subformatter_2col.format(rc, region, incoming_stack, blocks,
               region.allocation_block_progression_dimension, new_spacing, overflow);
         }
         else
         {
            // Sets the real region's main reference area to the winning depth, so the final layout
            // leaves the same footnote space as the chosen attempt.
            region.getMainReferenceArea().allocation_block_progression_dimension = best_attempt.available_b_p_d;
            final_result = _subformatter_2col.format(rc, region, incoming_stack, blocks,
               best_attempt.available_b_p_d, new_spacing, overflow);
         }

         // Collected after the final layout, so it reflects anchors actually placed in the real
         // region.
         ExtendedList<int> anchored_footnote_ids = FootnoteAssist.getListOfFoonoteIdsWithAnchorsPlacedInRegion(region);

         // Footnotes are laid out here, and any that are pending go into the caller's list.
         _helper.LayoutFootnotesIfAny(rc, incoming_stack, pending_footnotes_go_here, (int) ETraitValue.position_anchored_within_block_container_footnotes_cannot_split);

         // With no attempt there is no count to keep, so the footnotes stay as they were laid out.
         if (best_attempt != null)
         {
            region.getFootnoteReferenceArea().retainOnlyFootnotesInSolution(rc, region, best_attempt.footnotes_which_fitted, anchored_footnote_ids, pending_footnotes_go_here);
         }

         // The result of the final two-column layout, whether or not an attempt was chosen.
         return final_result;
      }
   }
}
