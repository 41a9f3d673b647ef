using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logging;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;
using ibex4.visitors;

namespace ibex4.formatters;

/// <summary>
/// Wraps Formatter1ColNoFootnotes and tries several footnote counts, keeping the best page split
/// found for each count.
/// </summary>
internal class Formatter1ColFootnotes /* adds footnotes to column formatter */
{
	private int m_master_region_height;
	private FormatHelper m_helper;

	public Formatter1ColFootnotes(int master_region_height)
	{
		m_master_region_height = master_region_height;
		m_helper = new FormatHelper();
	}

	FSolutionEvaluator mSolutionEvaluator = new FSolutionEvaluator();


	/// <summary>
	/// Get the ids of footnotes which need to be positioned
	/// on a page, in the first N footnotes.
	/// </summary>
	/// <param name="region">The region to get the footnotes from.</param>
	/// <param name="NumFootnotesAttempted">How many foonotes to look in</param>
	private ExtendedList<int> GetIdsOfUnpositionedFootnotes(
		FORegion region, int NumFootnotesAttempted)
	{
		ExtendedList<FOFootnoteBody> fullList
			= new ExtendedList<FOFootnoteBody>(
				region.getUnpositionedFootnoteBlocks());
		// Only the first NumFootnotesAttempted unpositioned bodies are kept, so the ids follow the
		// region's order of pending footnotes.
		fullList.truncate(NumFootnotesAttempted);
		ExtendedList<int> answer = new ExtendedList<int>();
		foreach (FOFootnoteBody body in fullList)
		{
			answer.push_back(body.containingFootnote.getFootnoteNumber());
		}
		return answer;
	}

	
	/// <summary>
	/// Returns false only when the first N footnotes leave no room for the main body; the caller
	/// then stops, because a larger N can only need more height.
	/// </summary>
	private bool TryWithNFootnotes(
		FRenderingContext rc,
		AreaStack stack,
		FORegion region,
		bool at_top_of_page,
		bool at_top_of_column,
		int current_column_number,
		int count_footnotes_attempted,
		int available_b_p_d_no_footnotes,
		ExtendedList<int> footnote_ids_on_prior_pages,
		FormattingResult formatting_result,
		ExtendedList<Attempt> best_solution_attempts_for_each_footnotes_count,
		FootnoteReferenceArea realRegionFootnoteReferenceArea,
		Formatter1ColNoFootnotes subformatter
		)
	{

		MainReferenceArea mra = region.getMainReferenceArea();


		// we need to call method FormatMainReferenceArea with a height which allows
		// for a number of footnotes, in order to get what fits
		int footnote_height = region.getHeightOfFootnotes(count_footnotes_attempted);

		int mra_available_height
			= available_b_p_d_no_footnotes - footnote_height;
		// With 1000 available and 1200 of footnotes, the body height is -200, so this count and
		// every larger count are dropped.
		if (mra_available_height <= 0) return false; // footonotes don't fit at all.

		//------ try main body, reduced by footnote height -----
		subformatter.SolutionSet = 
			m_helper.CreateSolutions(rc,stack, mra_available_height,
				at_top_of_page, at_top_of_column,current_column_number).Item2;

		// Get the ids of footnotes which are not yet resolved,
		// and are supposed to be resolved on this page.
		ExtendedList<int> unpositioned_footnotes_for_this_page 
			= GetIdsOfUnpositionedFootnotes(region, count_footnotes_attempted);

		ExtendedList<FSolution> mSolutionsToApendToMainSolutionSet
		= FootnoteAssist.GenerateSolutionsAtAnchorPoints(
			rc,mra, subformatter.SolutionSet, m_helper, at_top_of_page, at_top_of_column, current_column_number, stack);

		// Anchor-point splits are added before scoring so that they compete with the ordinary
		// splits on equal terms.
		subformatter.SolutionSet.AddRange(mSolutionsToApendToMainSolutionSet);

		// get scores for the main solutions..
		m_helper.CalculateScores(rc, m_master_region_height, region,
			subformatter.SolutionSet, formatting_result);

		foreach (FSolution solution_try in subformatter.SolutionSet)
		{
			Attempt attempt = new Attempt();
			attempt.pageSplitSolution = solution_try;
			attempt.DetectOrphanedAnchors(rc, mra, unpositioned_footnotes_for_this_page);
		}
		// This only changes the local copy; the caller's flag stays as it was.
		at_top_of_page = false;
		// make a score function and choose the best layout
		FSolution solution_for_footnote_attempt
			= m_helper.ChooseBestSolutionInTree(rc, m_master_region_height, region, subformatter.SolutionSet, formatting_result, false);

		if (solution_for_footnote_attempt != null)
		{
			Attempt attempt = new Attempt();
			attempt.pageSplitSolution = solution_for_footnote_attempt;
			attempt.footnotes_attempted = count_footnotes_attempted;

			ExtendedList<int> fn_ids = new ExtendedList<int>();
			// Ids pending from prior pages are seeded first, so those footnotes count as
			// resolvable even though their anchors are not on this page.
			fn_ids.add_range(footnote_ids_on_prior_pages);
			IVisitor visitor = new GetFootnoteIdsInsideMainReferenceArea(rc, 
				mra, fn_ids);
			solution_for_footnote_attempt.accept(visitor);


			// calculate how many of these footnotes resolved.
			ibex4.
			layout.FSolutionEvaluator.increaseFittedCountAndScoreOfSolutionWithFootnotes(
				attempt, region,fn_ids, count_footnotes_attempted, realRegionFootnoteReferenceArea,
				m_master_region_height);
			
		
			best_solution_attempts_for_each_footnotes_count.push_back(attempt);
		}
		return true;
	}

	/// <summary>
	/// Lays out one page: chooses a body split with no footnotes, then tries 1..N footnotes, and as
	/// a last resort splits at orphaned anchors, then commits the best attempt and moves any
	/// footnote overflow to pending.
	/// </summary>
	public FormattingResult format(
   FRenderingContext rc,
   FORegion region,
   AreaStack stack,
   ExtendedList<BlockLevelNode> blocks,
   int available_b_p_d_no_footnotes,
   ExtendedList<FOFootnoteBody> pendingFootnotesGoHere,
   Spacing spacing,
   ExtendedList<object> overflow)

	{
		// The spacing is cloned so the formatting passes do not change the caller's spacing.
		Spacing before_spacing = (Spacing)spacing.Clone();
		MainReferenceArea mra = region.getMainReferenceArea();
		// MRA, SRA and NFRA are pushed in this order and popped in reverse at the end; the anchor
		// offsets are measured against this stack.
		stack.push(mra);

		FSpanReferenceArea sra= m_helper.createSRA_All(rc,stack);
		stack.push(sra);

		NormalFlowReferenceArea nfra = m_helper.createNRA(rc, stack, 0);
		stack.push(nfra);

		Formatter1ColNoFootnotes formatter = new Formatter1ColNoFootnotes(m_master_region_height);

		bool at_top_of_page = true;
		bool at_top_of_column = true;
		int current_column_number = 0;

		FormattingResult main_result_prototype;
		FSolution chosen_solution;
		// the attempt to split pages with which footnotes were
		// rendered, in which something fitted on a page.
		// we look for the solution with the most footnotes.

		{
			// the first time, calculate the solutions, with footnote zero,
			// because we shortly require the keep information, before generating
			// the conical staircase.
			int number_of_footnotes_to_which_to_constrain = 0;
			// The no-cut pass only scores solutions, so the blocks stay uncut while the footnote
			// attempts run.
			main_result_prototype = formatter.FormatScoreNocut(rc, 
						region,
						stack,
						blocks,
						available_b_p_d_no_footnotes,
						before_spacing, overflow,
						true,
						at_top_of_page, at_top_of_column,
						number_of_footnotes_to_which_to_constrain,
						current_column_number
						);

			var actual_main_sols = formatter.SolutionSet;
			FSolutionEvaluator evaluator = new FSolutionEvaluator();

			// invoke proper judgement on the scores, in picking the solution.
			chosen_solution = evaluator.ChooseBest(rc, m_master_region_height, region, actual_main_sols, true);

		}
		ExtendedList<Attempt> best_solution_attempts_for_each_footnotes_count
								= new ExtendedList<Attempt>();


		{
			// The zero-footnote choice is always the first attempt, so getBestAttempt has at least
			// one candidate.
			Attempt attempt = new Attempt();
			attempt.pageSplitSolution = chosen_solution;
			attempt.DetectOrphanedAnchors(rc, mra, null);
			best_solution_attempts_for_each_footnotes_count.push_back(attempt);
		}
		// get the height for the choice
		int available_height_for_favored_choice_attempt = chosen_solution.CumulativeBPD;

		// line and stick footnote into footnote layout
		m_helper.LayoutFootnotesIfAny(rc, stack, pendingFootnotesGoHere, available_height_for_favored_choice_attempt);


		// -- this is the main body of the method: conical staircase...
			// the footnote flow is performed separately, when we know how much vertical
			// space remains for footnotes.

			int number_of_footnotes_at_least_partially_fitted = region.getCountOfUnpositionedFootnotes();
			ExtendedList<FOFootnoteBody> remaining_footnote_blocks_later_used_to_calc_vdist
								= region.getUnpositionedFootnoteBlocks();

			ExtendedList<int> footnote_ids_on_prior_pages = new ExtendedList<int>();
			LayoutManager layout_manager = new LayoutManager();

			// remaining_footnote_blocks_later_used_to_calc_vdist are splits of an fnbody into parts
			// which can be rendered on succesive pages.

			FootnoteReferenceArea footnote_area_of_region = region.getFootnoteReferenceArea();

			// A derived stack of depth 3 keeps the footnote layout from disturbing the main stack.
			AreaStack footnote_stack = new AreaStack(stack, 3);


			footnote_area_of_region.clear();
			ExtendedList<BlockLevelNode> flat_list_of_separators_and_footnotes
				= new ExtendedList<BlockLevelNode>(remaining_footnote_blocks_later_used_to_calc_vdist);
			// The cache stores the footnote area's edge offsets and restores them on dispose, so
			// this trial layout does not shift the later placement.
			using (ValueCache2 cache= new ValueCache2(footnote_area_of_region))
			{
				cache.store("allocation_offset_before_edge");
				cache.store("content_offset_before_edge");
				// Separators go in front so that they are laid out above the footnote bodies.
				flat_list_of_separators_and_footnotes.add_range_front(
					region.getUnpositionFootnoteSeparatorBlocks(rc));
				// layout takes place in footnote_area_of_region with blocks
				layout_manager.layout_footnote_region(rc, footnote_stack, flat_list_of_separators_and_footnotes, null, null, true);
			}

			var original_blocks_copy = new ExtendedList<FOFootnoteBody>(remaining_footnote_blocks_later_used_to_calc_vdist);
			flat_list_of_separators_and_footnotes.clear();
			
			// The list is written back to the region before the footnote-count loop reads it.
			region.setUnpositionedFootnotes(remaining_footnote_blocks_later_used_to_calc_vdist);

			if (remaining_footnote_blocks_later_used_to_calc_vdist != null && !remaining_footnote_blocks_later_used_to_calc_vdist.empty())
			{
				foreach (FOFootnoteBody body
				in remaining_footnote_blocks_later_used_to_calc_vdist
				.subset(new SelectorPendingFromPreviousPageAndAnchorHasBeenRendered()))
				{
					footnote_ids_on_prior_pages.push_back(
						body.containingFootnote.getFootnoteNumber());
				}
			}


			FootnoteReferenceArea real_region_footnote_reference_area= region.getFootnoteReferenceArea();
			// Counts run from 1, since zero footnotes was already tried above.
			for (
			int number_of_footnotes_to_which_to_constrain = 1;
			number_of_footnotes_to_which_to_constrain
				<= number_of_footnotes_at_least_partially_fitted;
			++number_of_footnotes_to_which_to_constrain)
			{
				if (!TryWithNFootnotes(rc,
						stack,
						region,
						at_top_of_page,
						at_top_of_column,
						current_column_number,
						number_of_footnotes_to_which_to_constrain,
						available_b_p_d_no_footnotes,
						footnote_ids_on_prior_pages,
						main_result_prototype,
						best_solution_attempts_for_each_footnotes_count
						,real_region_footnote_reference_area,formatter
						)) break;
			}


		Attempt bestAttemptData = null;
		// now we want to try solutions, and see if we can split at the anchors.

		AreaStack stack_for_footnote_area = new AreaStack(stack, 3);
		stack_for_footnote_area.push(region.getFootnoteReferenceArea());
		stack_for_footnote_area.push(real_region_footnote_reference_area.getSRA_first());
		// FNRA, SRA and NFRA are pushed here to match the main stack layout, so CreateSolutions
		// can split the footnote flow.
		stack_for_footnote_area.push(real_region_footnote_reference_area.getSRA_first().getNFRA_first());
		// last case, need at least one attempt with a choice of heights
		if (number_of_footnotes_at_least_partially_fitted>0
			&& best_solution_attempts_for_each_footnotes_count.size() == 1
			&& best_solution_attempts_for_each_footnotes_count.getAt(0).pageSplitSolution == chosen_solution
		&&	region.getHeightOfFootnotes(1) > region.allocation_block_progression_dimension)
		{
			bool computedBestWithOrphanedAnchor = false;
			ExtendedList<FootnoteAnchor>
			   anchors_orphaned =
				   FootnoteAssist.getOrphanedAnchors(rc, mra, chosen_solution);
			int anchor_num = 0;
			foreach (FootnoteAnchor anchor in anchors_orphaned)
			{
				if (computedBestWithOrphanedAnchor)
				{
					break;
				}
				++anchor_num;
				int cum_from_NFRA = anchor.getCumulativeOffsetFromNFRA_V();


				// The execution path here is when an anchor is at the end of one page

				int increment_if_needed = 0;
				// The step is 5% of the region height; with 20000 it is 1000, so the split height
				// grows by 1000 on each try.
				int factor = (int)(0.05 * region.allocation_block_progression_dimension);
				int height_of_split;
				int reminder_first_portion;
				FSolutionSet newSolutionSet = null;
				bool split_beyond_region = false;
				while (true)
				{
					// this part regards solutions w/o footnote splitting...
					// to for sure get the footnote associations.
					height_of_split = cum_from_NFRA + increment_if_needed * factor;
					reminder_first_portion = region.allocation_block_progression_dimension
									- height_of_split;
					// Once the split height passes the region height, this anchor cannot be placed
					// and the next anchor is tried.
					if (height_of_split > region.allocation_block_progression_dimension)
					{
						split_beyond_region = true;
						break;
					}

					newSolutionSet = m_helper.CreateSolutions(rc,
						 stack, height_of_split,
							at_top_of_page, at_top_of_column,
							current_column_number).Item2;

					m_helper.CalculateScores(rc, m_master_region_height, region, newSolutionSet,
						main_result_prototype);

					bool size_exceeded = false;
					if (!newSolutionSet.Empty())
					{
						// The loop stops when the last solution holds at least anchor_num anchors,
						// so the split reaches just past the current anchor.
						if (FootnoteAssist.getListOfFoonoteIdsWithAnchorsPlacedInSolution(newSolutionSet.Last()).size()
							>= anchor_num)
						{
							size_exceeded = true;
						}
					}
					if (size_exceeded) break;

					++increment_if_needed;
				}
				if (split_beyond_region) continue;

				EOldFormatResult tmp_res;
				FSolutionSet newSolutionSet2;
				
				(tmp_res,newSolutionSet2)
					= m_helper.CreateSolutions(rc, stack_for_footnote_area, reminder_first_portion,
						true, true, current_column_number);
				m_helper.CalculateScores(rc, m_master_region_height, region, newSolutionSet2,
						main_result_prototype);
				// An attempt is recorded only when both the body split and the footnote split have
				// candidates.
				if (!newSolutionSet.Empty() && !newSolutionSet2.Empty())
				{
					// we'll have approx the right answer:
					// it will start with content spilling the page
					// end with stuff for the footnote.
					Attempt attempt = new Attempt();

					attempt.pageSplitSolution = newSolutionSet.Last();

					// stuff added for footnotes.
					attempt.footnoteSplitSolution = newSolutionSet2.Last();

					attempt.footnotes_attempted = anchor_num;
					attempt.footnotes_which_fitted = anchor_num;

					// The footnote split score is added to the page score, so attempts are
					// compared on the whole page.
					attempt.pageSplitSolution.ScoreOverall
						+= attempt.footnoteSplitSolution.ScoreOverall;

					ExtendedList<int> fn_ids= new ExtendedList<int>();
					fn_ids.add_range(footnote_ids_on_prior_pages);
					IVisitor visitor = new GetFootnoteIdsInsideMainReferenceArea(rc, mra, fn_ids);
					attempt.pageSplitSolution.accept(visitor);

					ibex4.
					layout.FSolutionEvaluator.increaseFittedCountAndScoreOfSolutionWithFootnotes(
						attempt, region, fn_ids, anchor_num,
						real_region_footnote_reference_area, m_master_region_height);
					
					// now for judgement, we have the score, and also the footnotes which
					// fit which is what we want...
					best_solution_attempts_for_each_footnotes_count.push_back(attempt);
				}
				// Overflow in the footnote split means later anchors cannot fit any better, so the
				// search stops.
				if (tmp_res == EOldFormatResult.overflow)
				{
					// only trying to find a page where the "next" anchor fits,
					// so no reason to exceed this.
					computedBestWithOrphanedAnchor = true;
				}
			}

			// if there are unsplit footnotes...
			if (anchors_orphaned.empty())
			{
				// now if there are orphaned footnotes which have been rendered,
				// we don't need to add a previous median good example.
				int num_rendered = 0;
				foreach (FOFootnoteBody body in original_blocks_copy)
				{
					if (body.containingFootnote.getAnchorHasBeenRendered())
					{
						++num_rendered;
					}
				}

				// next criterion:
				// we need to break up the footnote, to use a tiny space,
				// which provisional footnote positioning broke out.
				ibex4.logging.Logger.getLogger().debug(
					"pending foots rendering on prior pages = "
					+ num_rendered);
				if (num_rendered > 0
					&& region.getHeightOfFootnotes(1) > region.allocation_block_progression_dimension)
				{
					// A fixed body height of 10% of the region leaves 90% for the broken footnote;
					// with 20000 that is 2000 for the body and 18000 for the footnote.
					int increment_if_needed = (int)(region.allocation_block_progression_dimension * 0.1);

					int factor = (int)(0.05 * region.allocation_block_progression_dimension);
					int height_of_split = increment_if_needed +
					0 * factor;
					int reminder_first_portion = region.allocation_block_progression_dimension
									- height_of_split;

					if (height_of_split <= region.allocation_block_progression_dimension)
					{
						FSolutionSet newSolutionSet = m_helper.CreateSolutions(rc,
							stack, height_of_split,
							at_top_of_page, at_top_of_column,
							current_column_number).Item2;

						m_helper.CalculateScores(rc, m_master_region_height, region, newSolutionSet,
							main_result_prototype);

						(var tmp1, var newSolutionSet2)
							= m_helper.CreateSolutions(rc,
							stack_for_footnote_area, reminder_first_portion,
							true, true, current_column_number);

						m_helper.CalculateScores(rc, m_master_region_height, region, newSolutionSet2,
							main_result_prototype);
						if (!newSolutionSet.Empty() && !newSolutionSet2.Empty())
						{
							Attempt attempt = new Attempt();
							attempt.pageSplitSolution
								= (newSolutionSet).Last();
							attempt.footnoteSplitSolution
								= (newSolutionSet2).Last();

							// anchor_num is 0 here, because no orphaned anchors were looped over.
							attempt.footnotes_attempted = anchor_num;
							attempt.footnotes_which_fitted = anchor_num;

							attempt.pageSplitSolution.ScoreOverall +=

								attempt.footnoteSplitSolution.ScoreOverall;
							// calculate fitted here
							ExtendedList<int>
							fn_ids
							= new ExtendedList<int>();
							fn_ids.add_range(footnote_ids_on_prior_pages);
							IVisitor visitor =
							new GetFootnoteIdsInsideMainReferenceArea(rc, mra, fn_ids);
							attempt.pageSplitSolution.accept(visitor);


							ibex4.
							layout.FSolutionEvaluator.increaseFittedCountAndScoreOfSolutionWithFootnotes(
									attempt, region, fn_ids, anchor_num,
									real_region_footnote_reference_area
									, m_master_region_height);

							// choose best again
							best_solution_attempts_for_each_footnotes_count.push_back(attempt);
						}
					}
				}
			}
		}
		if (bestAttemptData == null)
		{
			bestAttemptData =m_helper.getBestAttempt(best_solution_attempts_for_each_footnotes_count);
		}
		if (bestAttemptData!=null && bestAttemptData.pageSplitSolution != null)
		{
			m_helper.trim(bestAttemptData.pageSplitSolution);
			main_result_prototype.terminating_break_type = bestAttemptData.pageSplitSolution.terminating_break_type;
		}
		// getBestAttempt is taken to return an attempt, because it is dereferenced here without a
		// null check.
		m_helper.splitAtBestSolution( rc, stack, overflow, bestAttemptData.pageSplitSolution, blocks, current_column_number);

		ExtendedList<object> rejected_odds_and_sods2 = new ExtendedList<object>();

		if (bestAttemptData.footnoteSplitSolution!=null)
		{
			ExtendedList<BlockLevelNode> flat_list
				= footnote_area_of_region.getPositionedBlocksFromAll_SRA_NRA();
			m_helper.trim(bestAttemptData.footnoteSplitSolution);
			m_helper.splitAtBestSolution(rc, stack_for_footnote_area, rejected_odds_and_sods2,
			bestAttemptData.footnoteSplitSolution, flat_list, current_column_number);
		}

		var anchors_used_in_layout= FootnoteAssist.getListOfFoonoteIdsWithAnchorsPlacedInRegion(region);
		// Only the footnotes that fitted and whose anchors were placed are kept; the rest go into
		// pendingFootnotesGoHere.
		real_region_footnote_reference_area.retainOnlyFootnotesInSolution(rc, 
			region,
			bestAttemptData.footnotes_which_fitted,
			anchors_used_in_layout
			, pendingFootnotesGoHere);

		if (rejected_odds_and_sods2!=null && !rejected_odds_and_sods2.empty())
		{
			ibex4.logging.Logger.getLogger().debug("moving " + rejected_odds_and_sods2.size() + " objects from fnra overflow to pending");
			// The list is walked in reverse and each body is inserted at index 0, which keeps the
			// original order at the front of pending.
			foreach (object obj in rejected_odds_and_sods2.Reversed())
			{

				if (obj is FOFootnoteBody)
				{
					FOFootnoteBody body = (FOFootnoteBody)obj;
					pendingFootnotesGoHere.Insert(0, body);
					if (anchors_used_in_layout.contains(
							 body.containingFootnote.getFootnoteNumber()))
					{
						// The anchor is marked as rendered, so on the next page this body is
						// treated as pending from a previous page.
						body.containingFootnote.setAnchorHasBeenRendered(true);
					}
				}
			}
		}

		stack.pop(); // popping NFRA
		stack.pop(); // popping SRA
		stack.pop(); // popping MRA

		return main_result_prototype;
	}

}
