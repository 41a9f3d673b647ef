using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.layout;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;
using ibex4.visitors;

namespace ibex4.formatters
{
   /// <summary>
   /// Records one positioned block together with the column and span area it sits in, plus the keep
   /// flags found while scanning back from the bottom.
   /// </summary>
   class LinkStructure
   {
      public BlockLevelNode block;
      public NormalFlowReferenceArea nra;
      public FSpanReferenceArea sra;
      public bool keep_with_prev = false;
      public bool keep_with_next = false;
   }


   /// <summary>
   /// A helper class for AttemptData
   /// </summary>
   class RearrangeAttempt
   {
      /// <summary>
      /// The available height that was tried, in the same units as
      /// allocation_block_progression_dimension.
      /// </summary>
      public int depth = 0;

      /// <summary>
      /// Set from getColumnsAreUnbalanced. The selection code treats a false value as the preferred
      /// layout.
      /// </summary>
      public bool left_col_is_smaller = false;

      public RearrangeAttempt(int adepth)
      {
         depth = adepth;
      }
   }


   /// <summary>
   /// Formatter2ColNoFootnotes
   /// A debug structure consisting of min and max available depths.
   /// </summary>
   class AttemptData
   {
      /// <summary>
      /// The bounds of the search. av_min is the last height that overflowed or left keep-with-next
      /// blocks; av_max is the last height where everything fit.
      /// </summary>
      public int av_min = 0, av_max = 0;
   }

   /// <summary>
   /// Allow a subregion to be laid out within a 2-column region.
   /// The subregion can span self in multiple columns
   /// </summary>
   internal class Formatter2ColNoFootnotes
   {
      private int m_master_region_height;

      private FormatHelper m_helper = null;

      private Formatter1ColNoFootnotes m_subformatter = null;

      private ExtendedList<FSolution> m_solution_set = new ExtendedList<FSolution>();

      public Formatter2ColNoFootnotes(int master_region_height)
      {
         m_master_region_height = master_region_height;
         m_helper = new FormatHelper();
         m_subformatter = new Formatter1ColNoFootnotes(m_master_region_height);
      }

      /// <summary>
      /// Groups neighbouring blocks that share the same specified span value, so each group becomes
      /// one span area. For example, the spans none, none, all, none give three groups. An empty
      /// input gives an empty list.
      /// </summary>
      private ExtendedList<ExtendedList<BlockLevelNode>> getSRASets(ExtendedList<BlockLevelNode> blocks)
      {
         ExtendedList<ExtendedList<BlockLevelNode>> ret =
            new ExtendedList<ExtendedList<BlockLevelNode>>();
         ExtendedList<BlockLevelNode> sra_set = null;
         BlockOrInlineLevelNode prev_node = null;
         foreach (BlockLevelNode block in blocks)
         {
            if (prev_node == null)
            {
               sra_set = new ExtendedList<BlockLevelNode>();
               sra_set.push_back(block);
               ret.push_back(sra_set);
            }
            else
            {
               // The specified text of the span property is compared, not a resolved enum, so two
               // spellings of the same value would start a new group.
               string s = prev_node.get(Ids.SPAN).getSpecifiedWithUnits();
               string b = block.get(Ids.SPAN).getSpecifiedWithUnits();
               if (s.Equals(b))
               {
                  sra_set.push_back(block);
               }
               else
               {
                  sra_set = new ExtendedList<BlockLevelNode>();
                  sra_set.push_back(block);
                  ret.push_back(sra_set);
               }
            }
            prev_node = block;
         }

         return ret;
      }

      /// <summary>
      /// In this method, overflow may not get filled in if the method is not able to
      /// assign all of the blocks to an area.
      /// 
      /// For split blocks, two solutions should be generated. Optimistic and pessimistic.
      /// 
      /// Algorithm:
      /// 
      /// - produce region for each span
      ///    
      /// - For each region
      ///    - make candidate list
      ///    - determine if this is a span multi-col
      ///    - if span, attempt fit with col-set
      ///    - if no fit, remove last col of set
      /// 
      /// </summary>
      /// <param name="rc"></param>
      /// <param name="region"></param>
      /// <param name="blocks"></param>
      /// <param name="available_b_p_d"></param>
      /// <param name="spacing"></param>
      /// <param name="overflow"></param>
      /// <returns></returns>
      public FormattingResult format(FRenderingContext rc, FORegion region, AreaStack stack, ExtendedList<BlockLevelNode> blocks,
         int available_b_p_d, Spacing spacing, ExtendedList<object> overflow)
      {
         // Each span set works on its own copy of the spacing, so a failed set cannot change the
         // caller's spacing.
         Spacing new_spacing = (Spacing)spacing.Clone();

         ExtendedList<ExtendedList<BlockLevelNode>> sra_sets = getSRASets(blocks);

         MainReferenceArea main_ref_area = region.getMainReferenceArea();
         stack.push(main_ref_area);
         ExtendedList<object> overflow_from_inner = new ExtendedList<object>();
         FSpanReferenceArea last_sra = null;

         bool at_top_of_page = true;
         bool at_top_of_column = true;
         FormattingResult final_result = new FormattingResult();

         int sra_num = 0;
         foreach (ExtendedList<BlockLevelNode> blocks_to_position_in_sra in sra_sets)
         {
            // This compares references, so only the final group counts as last. The last group
            // skips rearranging and fills the columns in order.
            bool is_last_sra = blocks_to_position_in_sra == sra_sets.last();
            BlockLevelNode first = blocks_to_position_in_sra.first();
            Spacing new_spacing2 = (Spacing)spacing.Clone();

            if (first.getSpanType() == ESpanType.all)
            {
               final_result = positionSpanAll(rc, stack, blocks_to_position_in_sra, new_spacing2, overflow_from_inner, at_top_of_page, at_top_of_column, sra_num);
               last_sra = final_result.sra;
            }
            else
            {
               final_result = PositionSpanNone(rc, stack, blocks_to_position_in_sra, new_spacing2, overflow_from_inner, is_last_sra, at_top_of_page, sra_num);
               last_sra = final_result.sra;
            }

            // Only span areas that took up height move the page out of the top-of-page state and
            // add to the used height.
            if (last_sra.allocation_block_progression_dimension > 0)
            {
               at_top_of_page = false;
               at_top_of_column = false;
               main_ref_area.cumulative_block_progression_dimension += last_sra.allocation_block_progression_dimension;
            }

            // If we need to page break here, or we didn't put all of the
            // blocks in the SRA...
            if (!ExtendedList<object>.empty(overflow_from_inner) || final_result.getIsAPageBreak())
            {
               if (!ExtendedList<object>.empty(overflow_from_inner))
               {
                  overflow.add_range(overflow_from_inner);
               }
               // Once one group stops early, every group after it goes to overflow in order, so
               // the flow sequence is kept for the next page.
               m_helper.addAllRemainingSRASetsToOverflow(sra_sets, sra_num, overflow);

               break;
            }

            sra_num++;
         }

         if (!main_ref_area.empty())
         {
            ExtendedList<FSpanReferenceArea> non_empty_sras = new ExtendedList<FSpanReferenceArea>();
            foreach (FSpanReferenceArea sra in main_ref_area)
            {
               // Empty span areas left by rearranging attempts are dropped, so they do not take up
               // space or draw backgrounds.
               if (sra.getHasAnyBlocks()) non_empty_sras.push_back(sra);
            }

            if (non_empty_sras.size() != main_ref_area.size())
            {
               main_ref_area.clear();
               main_ref_area.add_range(non_empty_sras);
            }

            // Last check to make sure we have some blocks
            if (!main_ref_area.empty() && removeKeptSpanReferenceAreas(rc, main_ref_area, overflow) && final_result != null)
            {
               if (final_result.overflow == false)
               {
                  final_result.overflow = true;
                  // Need to try this solution again
               }
            }
         }

         stack.pop();

         return final_result;
      }

      private FormattingResult positionSpanAll(FRenderingContext rc, AreaStack stack, ExtendedList<BlockLevelNode> blocks, Spacing spacing,
         ExtendedList<object> overflow, bool at_top_of_page, bool at_top_of_column, int sra_number)
      {
         // Maybe add striping and/or backgrounds for SRAs.
         FSpanReferenceArea sra = m_helper.createSRA_All(rc, stack);
         m_helper.positionSRA(rc, stack, sra);

         // Format a span-all element
         stack.push(sra);

         NormalFlowReferenceArea nra = m_helper.createNRA(rc, stack, 0); // Add striping and/or background
         stack.push(nra);

         FORegion region = stack.getRegion();
         SubRegion main_ref_area = stack.getSubRegion();
         int nra_number = 0;

         // The span-all group gets only the height left below the span areas already placed.
         FormattingResult result = m_subformatter.FormatScoreCut(rc,
            region,
            stack,
            blocks,
            main_ref_area.allocation_block_progression_dimension - main_ref_area.cumulative_block_progression_dimension,
            spacing, overflow, true, at_top_of_page, at_top_of_column,
            sra_number, nra_number, false);

         // Both pops undo the span area and flow area pushed above, in reverse order.
         stack.pop();
         stack.pop();

         result.sra = sra;

         return result;
      }

      /// <summary>
      /// The function is called once for each span-none element.
      /// It is assumed that the rest of the span-none children are "remaining"
      /// and should be attempted after 
      /// </summary>
      /// <param name="rc"></param>
      /// <param name="stack"></param>
      /// <param name="blocks"></param>
      /// <param name="spacing"></param>
      /// <param name="overflow"></param>
      /// <returns></returns>
      private FormattingResult PositionSpanNone(FRenderingContext rc, AreaStack stack, ExtendedList<BlockLevelNode> blocks, Spacing spacing,
         ExtendedList<object> overflow, bool is_last_sra, bool at_top_of_page, int sra_number)
      {
         SubRegion main_ref_area = stack.getSubRegion();

         int allocated_block_progression_dimension = main_ref_area.allocation_block_progression_dimension;
         int used_block_progression_dimension = main_ref_area.cumulative_block_progression_dimension;

         // Only groups that are followed by another group are balanced by rearranging. The last
         // group fills its columns in order.
         if (!is_last_sra)
         {
            // If we fail, we want to know about it
            bool sopcicf = rc.Settings.StopWhenLayoutFails;
            FormattingResult result = PositionSpanNone_Rearrange(rc, stack, blocks, spacing, overflow, is_last_sra, at_top_of_page, sra_number);
            rc.Settings.StopWhenLayoutFails = sopcicf;
            return result;
         }

         return PositionSpanNone_NoRearrange(rc, stack, blocks, spacing, overflow, at_top_of_page, sra_number);
      }

      private FormattingResult PositionSpanNone_NoRearrange(FRenderingContext rc, AreaStack stack, ExtendedList<BlockLevelNode> blocks,
         Spacing spacing, ExtendedList<object> overflow, bool at_top_of_page, int sra_number)
      {
         SubRegion main_ref_area = stack.getSubRegion();
         int allocated_block_progression_dimension = main_ref_area.allocation_block_progression_dimension;
         int used_block_progression_dimension = main_ref_area.cumulative_block_progression_dimension;
         int available_b_p_d = allocated_block_progression_dimension - used_block_progression_dimension;

         return LayoutEachColumn(rc, stack, available_b_p_d, blocks, spacing, overflow, at_top_of_page, sra_number);
      }

      /// <summary>
      /// Lay out the columns from each SRA, attempting different
      /// depths for each column.
      /// Try to find an optimal solution such that no SRA has a differential
      /// greater than the tolerance differential.
      /// The tolerance differential is the value of 1 column worth of space.
      /// 
      /// For tolerance:
      /// 
      ///   - Take the last block in each column.
      ///   - Get the BPD cut off in each column.
      ///   - Calculate the difference between this and the region's 
      ///     available BPD.
      ///   - Multiply this by _columnCount.
      ///   - Get the max difference between all columns.
      ///   - If the difference is greater than the tolerance, 
      ///     choose the shortest depth.
      ///   - Otherwise count the number of blocks in preferred order
      ///     between columns, favoring the left column
      ///   - Choose the lowest count that is above or equal to 1.
      /// </summary>
      private ExtendedList<BlockLevelNode> PositionSpanNone_Rearrange_OneAttempt(FRenderingContext rc, AreaStack stack, ExtendedList<BlockLevelNode> blocks, Spacing spacing,
         bool is_last_sra, bool at_top_of_page, int sra_number, int avail_this_attempt,
         SubRegion main_ref_area, AttemptData data, ExtendedList<RearrangeAttempt> attempts, bool record_this_attempt)
      {

         // Each trial lays out clones of the blocks, so the caller's blocks stay unpositioned
         // until the final layout.
         ExtendedList<BlockLevelNode> blocks_clone = clone(blocks);
         Spacing new_spacing = (Spacing)spacing.Clone();
         ExtendedList<object> overflow = new ExtendedList<object>();
         // This overrides the argument: a trial counts as top of page only for the first span
         // area.
         at_top_of_page = sra_number == 0;
         FormattingResult result = LayoutEachColumn(rc, stack, avail_this_attempt,
            blocks_clone, new_spacing, overflow, at_top_of_page, sra_number);
         FSpanReferenceArea new_sra = result.sra;

         // We want to remove the NRA pushed by LayoutEachColumn
         main_ref_area.remove_last();
         // A trial that overflows or leaves keep-with-next blocks raises the lower bound. A clean
         // fit lowers the upper bound and is recorded as a usable depth.
         if ((overflow != null && !overflow.empty()) || result.keep_with_next_blocks_count > 0)
         {
            data.av_min = avail_this_attempt;
         }
         else
         {
            data.av_max = avail_this_attempt;

            if (record_this_attempt && attempts != null)
            {
               RearrangeAttempt rearrange_attempt = new RearrangeAttempt(avail_this_attempt);
               if (result != null && result.sra != null) rearrange_attempt.left_col_is_smaller = result.sra.getColumnsAreUnbalanced();
               attempts.push_back(rearrange_attempt);
            }
         }

         return blocks_clone;
      }

      private FormattingResult PositionSpanNone_Rearrange(FRenderingContext rc, AreaStack stack, ExtendedList<BlockLevelNode> blocks,
         Spacing spacing, ExtendedList<object> overflow, bool is_last_sra, bool at_top_of_page, int sra_number)
      {
         SubRegion main_ref_area = stack.getSubRegion();
         int allocated_block_progression_dimension = main_ref_area.allocation_block_progression_dimension;
         int used_block_progression_dimension = main_ref_area.cumulative_block_progression_dimension;
         int avail_in_col = allocated_block_progression_dimension - used_block_progression_dimension;

         // Do a fit for each column greater than 1, and find the smallest number of blocks
         // we can fit on the page all together

         ContainsChildrenWithBreaksVisitor contains_breaks = new ContainsChildrenWithBreaksVisitor(true, true, at_top_of_page);
         blocks.accept(contains_breaks);

         bool contains_break_has_been_met = contains_breaks.getResult();
         // If we have a break after something other than the last element of a split element,
         // skip this optimization step
         if (contains_break_has_been_met)
         {
            return LayoutEachColumn(rc, stack, avail_in_col, blocks, spacing, overflow, at_top_of_page, sra_number);
         }

         // For this to work we need to move the min and max down each time.

         ExtendedList<RearrangeAttempt> attempts = new ExtendedList<RearrangeAttempt>();

         // At most 30 trial layouts per stage, and two stages, limit the search to 60 trials
         // before the extra depth checks.
         int max_attempts_per_stage = 30;
         int break_loop_if_adjustment_less_this = 6000;

         bool found_a_solution_with_left_col_smaller = false;

         for (int stage = 0; stage < 2; stage++)
         {
            // Both bounds reset each stage, so stage 1 searches the full range again with a
            // different split point.
            int available_block_progression_dimension = avail_in_col;

            AttemptData data = new AttemptData();
            int av_prev = 0;
            data.av_min = 0;
            data.av_max = avail_in_col;

            for (int attempt_numb = 0; attempt_numb < max_attempts_per_stage; attempt_numb++)
            {
               int avail_this_attempt = 0;

               if (stage == 0)
               {
                  // First pass through, use bisection
                  avail_this_attempt = data.av_min + (data.av_max - data.av_min) / 2;
               }
               else
               {
                  // Second pass through, use a weighted average
                  float big_events_later_split_ratio = 1.3f;
                  // In stage 1, a wide range is split at about 1/1.3 of the way up from the
                  // minimum, so trials lean towards the larger height. For example, min 0 and max
                  // 130000 gives 100000. Narrower ranges are bisected.
                  if ((data.av_max - data.av_min) > 3 * break_loop_if_adjustment_less_this)
                  {
                     avail_this_attempt = data.av_min + (int)((data.av_max - data.av_min) / big_events_later_split_ratio);
                  }
                  else
                  {
                     avail_this_attempt = data.av_min + (data.av_max - data.av_min) / 2;
                  }
               }

               // Close enough, so return.
               if (System.Math.Abs(avail_this_attempt - av_prev) < break_loop_if_adjustment_less_this)
               {
                  break;
               }

               // Heights below this floor are not tried, which stops the search before very short
               // column depths.
               if (avail_this_attempt < 12000)
               {
                  break;
               }

               PositionSpanNone_Rearrange_OneAttempt(rc, stack, blocks, spacing,
                  is_last_sra, at_top_of_page, sra_number, avail_this_attempt,
                  main_ref_area, data, attempts, true);

               av_prev = avail_this_attempt;
            }

            foreach (RearrangeAttempt attempt in attempts)
            {
               // The flag here is set when some attempt did not have unbalanced columns, even
               // though the name says the reverse.
               if (!attempt.left_col_is_smaller)
               {
                  found_a_solution_with_left_col_smaller = true;
               }
            }
         }

         if (!found_a_solution_with_left_col_smaller)
         {
            // Try a test to see if all blocks will fit in 1 column

            FORegion region = stack.getRegion();
            int columns_in_rightcol_count = 1;
            if (region != null) columns_in_rightcol_count = region.getColumnCount();

            AttemptData data = new AttemptData();
            data.av_min = 0;
            data.av_max = avail_in_col;
            // Uses an unlimited height to learn each block's natural offset in one column. These
            // offsets then serve as candidate break depths.
            ExtendedList<BlockLevelNode> result = PositionSpanNone_Rearrange_OneAttempt(rc, stack, blocks, spacing,
               is_last_sra, at_top_of_page, sra_number, int.MaxValue,
               main_ref_area, data, null, false);

            if (!ExtendedList<BlockLevelNode>.empty(result))
            {
               // Find the total BPD of each element
               int total_bpd = 0;
               foreach (BlockOrInlineLevelNode block in result)
               {
                  total_bpd += block.content_block_progression_dimension;
               }

               // The one-column content must fit within the height times one more than the column
               // count, or else no breakpoints are tried.
               if (total_bpd < avail_in_col * (columns_in_rightcol_count + 1))
               {
                  // Find the depths at block boundaries
                  ExtendedList<int> depths = new ExtendedList<int>();
                  foreach (BlockLevelNode block in result)
                  {
                     int dep = block.allocation_offset_top_edge;

                     // Check if close to page beginning
                     if (dep > (avail_in_col / 2) && dep <= avail_in_col * (columns_in_rightcol_count + 1))
                     {
                        depths.push_back(dep);
                     }
                  }

                  // Try each depth breakpoint
                  foreach (int dep in depths)
                  {
                     PositionSpanNone_Rearrange_OneAttempt(rc, stack, blocks, spacing,
                        is_last_sra, at_top_of_page, sra_number, dep,
                        main_ref_area, data, attempts, true);
                  }
               }
            }
         }

         if (attempts == null || attempts.empty())
         {
            // We never got a good solution, so go back to depth-first
            if (sra_number == 0)
            {
               FormattingResult result = LayoutEachColumn(rc, stack, avail_in_col, blocks, spacing, overflow, at_top_of_page, sra_number);
               FSpanReferenceArea new_sra = result.sra;
               return result;
            }
            else
            {
               // If we are not the first SRA, check for split elements. If we don't,
               // and the element's next ones are k-w-n, then pass up to the parent so 
               // that the element can be moved to the next page
               ExtendedList<BlockLevelNode> blocks_clone = clone(blocks);
               Spacing new_spacing = (Spacing)spacing.Clone();
               ExtendedList<object> overflow_forget_about_it = new ExtendedList<object>();
               at_top_of_page = sra_number == 0;
               FormattingResult result = LayoutEachColumn(rc, stack, avail_in_col,
                  blocks_clone, new_spacing, overflow_forget_about_it, at_top_of_page, sra_number);

               // Always exit out of this
               main_ref_area.remove_last();

               // If a later span area ends in keep-with-next blocks, the whole group moves to
               // overflow and the page is marked as overflowing, so these blocks start on the next
               // page.
               if (result.keep_with_next_blocks_count > 0)
               {
                  // The blocks move into the caller's overflow and are cleared from the group, so
                  // they are not positioned twice.
                  overflow.add_range(blocks);
                  blocks.clear();

                  result.overflow = true;
                  return result;
               }
               else
               {
                  FormattingResult result1 = LayoutEachColumn(rc, stack, avail_in_col, blocks, spacing, overflow, at_top_of_page, sra_number);
                  FSpanReferenceArea new_sra1 = result1.sra;
                  return result1;
               }
            }
         }

         // Go through the list of attempted divisions
         // Find one where the left column is larger than the right column

         int smallest_depth_prefer_col_left_smaller = avail_in_col;
         int basic_smallest_depth = avail_in_col;

         bool at_least_one_rearrangement_has_left_col_smaller = false;
         // Try to find a measurement where the left col is smaller
         foreach (RearrangeAttempt r in attempts)
         {
            if (!r.left_col_is_smaller)
            {
               at_least_one_rearrangement_has_left_col_smaller = true;
               smallest_depth_prefer_col_left_smaller = System.Math.Min(smallest_depth_prefer_col_left_smaller, r.depth);
            }

            basic_smallest_depth = System.Math.Min(basic_smallest_depth, r.depth);
         }

         if (at_least_one_rearrangement_has_left_col_smaller)
         {
            basic_smallest_depth = smallest_depth_prefer_col_left_smaller;
         }

         return LayoutEachColumn(rc, stack, basic_smallest_depth, blocks, spacing, overflow, at_top_of_page, sra_number);
      }

      private ExtendedList<BlockLevelNode> clone(ExtendedList<BlockLevelNode> blocks)
      {
         ExtendedList<BlockLevelNode> blocks_clone = new ExtendedList<BlockLevelNode>();
         foreach (BlockLevelNode block in blocks)
         {
            BlockLevelNode block_clone = (BlockLevelNode)block.Clone();
            blocks_clone.push_back(block_clone);
         }

         return blocks_clone;
      }

      private FormattingResult LayoutEachColumn(FRenderingContext rc, AreaStack stack,
         int available_b_p_d, ExtendedList<BlockLevelNode> blocks, Spacing spacing,
         ExtendedList<object> overflow, bool at_top_of_page, int sra_number)
      {
         FORegion region = stack.getRegion();
         SubRegion main_ref_area = stack.getSubRegion();

         // Maybe add striping and/or backgrounds for SRAs.
         FSpanReferenceArea_None sra = m_helper.createSRA_None(rc, stack);
         m_helper.positionSRA(rc, stack, sra);

         stack.push(sra);

         // Position for each column in the region
         int num_columns = region.getColumnCount();
         // Make a copy of blocks
         ExtendedList<BlockLevelNode> blocks_for_each_column = new ExtendedList<BlockLevelNode>(blocks);

         FormattingResult result = new FormattingResult();

         int min_keep_with_next = 0;
         for (int cur_column_num = 0; cur_column_num < num_columns; cur_column_num++)
         {
            ExtendedList<object> overflow_lines = new ExtendedList<object>();

            NormalFlowReferenceArea nra = m_helper.createNRA_MultiColumn(rc, stack, cur_column_num, true);
            stack.push(nra);

            // Every column is formatted as the last in its span area, and blocks move on only
            // through the overflow list.
            bool is_last_column_in_sra = true;
            FormattingResult result2 = m_subformatter.FormatScoreCutImpl(rc, region, stack,
               blocks_for_each_column, available_b_p_d, spacing, overflow_lines,
               true, true, at_top_of_page, is_last_column_in_sra, sra_number, cur_column_num, false);

            // The keep-with-next count reported is the largest found in any column, and it
            // overrides the values assigned in the loop.
            min_keep_with_next = System.Math.Max(min_keep_with_next, result2.keep_with_next_blocks_count);

            stack.pop();
            // A column with no overflow means every block has been placed, so the remaining
            // columns stay empty.
            if (overflow_lines.empty())
            {
               result.terminating_break_type = result2.terminating_break_type;
               result.keep_with_next_blocks_count = result2.keep_with_next_blocks_count;
               break;
            }
            else
            {
               // A page-level break stops the column loop, so later columns stay empty and the
               // rest goes to the next page.
               if (result2.terminating_break_type == EBreakType.odd_page || result2.terminating_break_type == EBreakType.even_page ||
                  result2.terminating_break_type == EBreakType.page_before || result2.terminating_break_type == EBreakType.page_after)
               {
                  overflow.add_range(overflow_lines);
                  result.terminating_break_type = result2.terminating_break_type;
                  result.keep_with_next_blocks_count = result2.keep_with_next_blocks_count;
                  break;
               }

               // If the column has to go on a new page, send everything to overflow
               if (cur_column_num + 1 < num_columns)
               {
                  blocks_for_each_column.clear();
                  blocks_for_each_column.add_range(overflow_lines);
               }
               else
               {
                  overflow.add_range(overflow_lines);
                  result.terminating_break_type = result2.terminating_break_type;
                  result.keep_with_next_blocks_count = result2.keep_with_next_blocks_count;
                  break;
               }
            }
         }

         stack.pop();

         result.sra = sra;
         result.keep_with_next_blocks_count = min_keep_with_next;

         return result;
      }


      /// <summary>
      /// The multicol code is not perfect, so fix up the code so that
      /// we get columns that are divided in the correct spot.
      /// 
      /// This method calls removePositionedBlock.
      /// </summary>
      /// <param name="rc"></param>
      /// <param name="main_ref_area"></param>
      /// <param name="overflow"></param>
      private bool removeKeptSpanReferenceAreas(FRenderingContext rc, MainReferenceArea main_ref_area,
         ExtendedList<object> overflow)
      {
         // Nothing needs pulling back if there is no overflow or there are fewer than two span
         // areas.
         if (ExtendedList<object>.empty(overflow)) return false;

         if (main_ref_area.size() < 2) return false;

         // Get a position structure of blocks
         ExtendedList<object> structure = new ExtendedList<object>();
         foreach (FSpanReferenceArea sra in main_ref_area)
         {
            if (sra.empty()) continue;

            foreach (NormalFlowReferenceArea nra in sra)
            {
               ExtendedList<BlockLevelNode> blocks = new ExtendedList<BlockLevelNode>();
               nra.getPositionedBlocks(blocks);
               if (ExtendedList<BlockLevelNode>.empty(blocks))
               {
                  // Is it OK to delete a columns or rows in the last page?
               }
               else
               {
                  foreach (BlockLevelNode block in blocks)
                  {
                     LinkStructure l = new LinkStructure();
                     l.block = block;
                     l.nra = nra;
                     l.sra = sra;
                     structure.push_back(l);
                  }
               }
            }
         }

         if (ExtendedList<object>.empty(structure)) return false;

         // Check structure from the bottom to the top
         // If we find an element with a keep-with-next, remove self and all up

         ExtendedList<object> structure_positions_to_remove = new ExtendedList<object>();
         // Scans upwards from the last positioned block. It keeps pulling blocks out while a
         // keep-with-next, or the next block's keep-with-previous, ties them to what follows. The
         // scan stops at the first block that is free.
         for (int p = structure.size() - 1; p >= 0; p--)
         {
            LinkStructure s = (LinkStructure)structure.getAt(p);

            if (p == (structure.size() - 1))
            {
               if (s.block.getHasKeepWithNextWithinPageOrColumn())
               {
                  structure_positions_to_remove.push_back(s);
               }
               else
               {
                  // The bottom block is tied to the page break only when the first overflow item
                  // keeps with the previous one.
                  ObjectWithAttributes o = (ObjectWithAttributes)overflow.first();
                  if (o == null) return false;
                  if (o.getHasKeepWithPrevWithinPageOrColumn() == true)
                  {
                     structure_positions_to_remove.push_back(s);
                  }
                  else
                  {
                     return false;
                  }
               }
            }
            else
            {
               if (s.block.getHasKeepWithNextWithinPageOrColumn())
               {
                  s.keep_with_next = true;
                  structure_positions_to_remove.push_back(s);
               }
               else
               {
                  LinkStructure n = (LinkStructure)structure.getAt(p + 1);
                  if (n.block.getHasKeepWithPrevWithinPageOrColumn())
                  {
                     n.keep_with_prev = true;
                     structure_positions_to_remove.push_back(s);
                  }
                  else
                  {
                     // Stop removing structures
                     break;
                  }
               }
            }
         }

         // If every block would be removed, nothing is removed and the page keeps its content.
         // This stops an endless push to the next page.
         if (ExtendedList<object>.size(structure_positions_to_remove) ==
             ExtendedList<object>.size(structure))
         {
            // Don't remove everything, so return unchanged overflow
            return false;
         }

         // Remove blocks
         bool at_least_one_block_removed = false;
         foreach (LinkStructure s in structure_positions_to_remove)
         {
            s.nra.removePositionedBlock(s.block);
            // Blocks are collected from the bottom up, so adding each one to the front keeps the
            // overflow in flow order.
            overflow.push_front(s.block);
            at_least_one_block_removed = true;
         }

         // Pass up the chain
         return at_least_one_block_removed;
      }
   }
}
