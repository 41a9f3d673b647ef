/*
 * Paginates block content into one column of a region's main, before-float or footnote reference
 * area. The three area entry points push their reference area on the AreaStack.
 * FormatWithSubregionOnStack then pushes a span area and a normal-flow area, and each pushed area
 * is popped in reverse order so the stack is balanced on return. Every path reaches
 * FormatScoreCutImpl, which lays out the blocks with FormatHelper.Step1_Format and can also
 * generate candidate breaks into the public SolutionSet. It picks the best candidate and, when
 * cutting, splits the blocks there. Formatter1ColFootnotes calls FormatScoreNocut and reads or
 * replaces SolutionSet afterwards, so that field is shared state between the two classes.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.formatters;

/// <summary>
/// The master region height is passed to scoring and choice, so candidates are judged against the
/// full page height.
/// </summary>
class Formatter1ColNoFootnotes
{
	/* Primary class for dealing with pagination. */

	protected int _master_region_b_p_d;

	protected FormatHelper m_helper;

	/* Constructor function for top level column formatter. */
	public Formatter1ColNoFootnotes(int master_region_b_p_d ) 
	{
		_master_region_b_p_d = master_region_b_p_d;
		m_helper = new FormatHelper();
	}

	/// <summary>
	/// Replaced whenever FormatScoreCutImpl runs with do_solutions set; otherwise it keeps whatever
	/// an earlier call or caller left in it.
	/// </summary>
	public FSolutionSet SolutionSet = new FSolutionSet();

	public FormattingResult FormatMainReferenceArea(
		FRenderingContext rc, FORegion region,
		AreaStack stack,
		ExtendedList<BlockLevelNode> blocks,
		int available_b_p_d,
		Spacing spacing,
		ExtendedList<object> overflow,
		int current_column_number
		)
	{
		
		/* Format the main reference area of a master page. */
		stack.push(region.getMainReferenceArea());

		// formattingresult contains overflow flag and other stuff.	
		{
			bool at_top_of_page = true;
			bool at_top_of_column = true;
			int sra_number = 0;
			bool ignore_keeps = false;
			// Only this entry asks for solutions, so only main-area content is cut at a chosen
			// break; the before-float and footnote areas get Step1 layout only.
			var result = FormatWithSubregionOnStack(rc, 
				region, stack, blocks, 
				available_b_p_d, spacing,
				overflow, 
				true /*get solutions*/ ,
				at_top_of_page,at_top_of_column,
				sra_number,
				current_column_number,ignore_keeps);
			// Popped only after formatting returns; the span and normal-flow areas pushed inside
			// have already been popped by then.
			stack.pop(); // MRA has to be available for footnotes.
			return result;
		}
	}

	public void formatBeforeFloatReferenceArea(FRenderingContext rc, 
		FORegion region, AreaStack stack,
	ExtendedList<BlockLevelNode> blocks, int availableInBlockProgressionDimension,
	Spacing spacing, ExtendedList<object> overflow,
		int current_column_number)
	{
		/* Format the before-float reference area of a region. */
		
			stack.push(region.getBeforeFloatReferenceArea());
			
			bool at_top_of_page = true;
			bool at_top_of_column = true;
			int subregion_number = 0;
			bool ignore_keeps = false;
			// With do_solutions false, FormatScoreCutImpl never reaches the choice or cut, so
			// nothing is split into overflow here.
			FormatWithSubregionOnStack(rc,
				region, stack, blocks,
				availableInBlockProgressionDimension, spacing,
				overflow,
				false /* don't need solutions */,
				at_top_of_page, at_top_of_column, 
				subregion_number,
				current_column_number, ignore_keeps);
			stack.pop();
		
	}
	//formatBeforeFloatReferenceArea

	public void FormatFootnoteReferenceArea(
		FRenderingContext rc,
		FORegion region, AreaStack stack, ExtendedList<BlockLevelNode> blocks,
		int availableInBlockProgressionDimension, Spacing spacing, ExtendedList<object> overflow)
	{

		{
			stack.push(region.getFootnoteReferenceArea());
			
			bool at_top_of_page = true;
			bool at_top_of_column = true;
			int subregion_number = 0;
			// The footnote area is always formatted as column 0.
			int current_column_number = 0;
			bool ignore_keeps = false;
			FormatWithSubregionOnStack(rc,
				region, stack, blocks,
				availableInBlockProgressionDimension, 
				spacing,
				overflow,
				false /* dont need solutions */,
				at_top_of_page, at_top_of_column,
				subregion_number, current_column_number, ignore_keeps);
			stack.pop();
		}
	}

	

	private FormattingResult FormatWithSubregionOnStack(
		FRenderingContext rc, 
		FORegion region,
		AreaStack stack,
		ExtendedList<BlockLevelNode> blocks,
		int available_b_p_d,
		Spacing spacing,
		ExtendedList<object> overflow,
		bool do_solutions,
		bool at_top_of_page,
		bool at_top_of_column,
		int sra_number,
		int current_column_number,
		bool ignore_keeps)
	{
			// The span area must be on the stack before the normal-flow area is created from it;
			// they are popped in reverse below.
			FSpanReferenceArea sra = m_helper.createSRA_All (rc, stack);
			stack.push(sra);
			NormalFlowReferenceArea nra = m_helper.createNRA(rc, stack, 0);
			stack.push(nra);
	
			FormattingResult result = FormatScoreCut(rc,  region, stack, blocks,
				available_b_p_d, spacing,
				overflow,
				do_solutions, at_top_of_page,
				at_top_of_column,
				sra_number,
				current_column_number,
				ignore_keeps);
			stack.pop();
			stack.pop();
			
			return result;
		
	}

	public FormattingResult FormatScoreCut(FRenderingContext rc, 
		FORegion working_region,
		AreaStack stack,
		ExtendedList<BlockLevelNode> blocks,
		int available_b_p_d,
		Spacing spacing,
		ExtendedList<object> overflow,
		bool do_solutions,
		bool at_top_of_page,
		bool at_top_of_column,
		int sra_number,
		int current_column_number,
		bool ignore_keeps)
	{
		// The cutting variant passes the caller's ignore_keeps through; the non-cutting variant
		// always uses false.
		return FormatScoreCutImpl(rc,
			working_region,
				 stack, blocks, available_b_p_d,
				spacing, overflow,
				do_solutions, true/*do_cut*/, 
				at_top_of_page, at_top_of_column,sra_number,
				current_column_number,
				ignore_keeps);
	}

	/* Format Method against regions with footnotes. */
	public FormattingResult FormatScoreNocut(FRenderingContext rc, FORegion working_region, AreaStack stack,
		ExtendedList<BlockLevelNode> blocks, int available_b_p_d,
		Spacing spacing,
		ExtendedList<object> overflow,
		bool  do_solutions,
		bool at_top_of_page,
		bool at_top_of_column,
		int sra_number,
		int current_column_number)
	{
		return FormatScoreCutImpl(rc,
			working_region,
				 stack, blocks, available_b_p_d,
				spacing, overflow,
				do_solutions, false/*do_cut*/,
				at_top_of_page, at_top_of_column, sra_number,
				current_column_number,
				false);
	
		
	}


	public FormattingResult FormatScoreCutImpl(
		FRenderingContext rc,
		FORegion region,
		AreaStack stack,
		ExtendedList<BlockLevelNode> blocks,
		int available_b_p_d,
		Spacing spacing,
		ExtendedList<object> overflow,
		bool do_solutions,
		bool do_cut,
		bool at_top_of_page,
		bool at_top_of_column,
		int sra_number,
		int current_column_number,
		bool ignore_keeps)
	{
		/* format region with the footnote column part*/
		FormattingResult main_result_prototype = m_helper.Step1_Format(rc, stack, blocks, available_b_p_d,
			spacing, sra_number,current_column_number);
		// A failed layout returns the Step1 result at once, leaving SolutionSet as it was.
		if (rc.LayoutHasFailed) return main_result_prototype;

		if (do_solutions)
		{

			(EOldFormatResult result, FSolutionSet set)
				= m_helper.Step2_GenerateSolutions(rc, stack, available_b_p_d,
					at_top_of_page, at_top_of_column,current_column_number, ignore_keeps);
			
			

			SolutionSet = set;
			FSolution chosen_one =
				m_helper.ChooseBestSolutionInTree(rc, _master_region_b_p_d, region,
					SolutionSet, main_result_prototype, true);
			// Without cutting, the chosen solution is only computed; callers do their own choosing
			// from SolutionSet.
			if (do_cut)
			{
				if (chosen_one==null || chosen_one.AcceptNothing)
				{
					// Recovery runs only when settings ask to stop on failure and Step1 reported
					// overflow. Setting LayoutHasFailed first makes any later call with this
					// context return at the early check.
					if (rc.Settings.StopWhenLayoutFails && main_result_prototype.overflow)
					{
						// stop endless iteration...
						rc.LayoutHasFailed = true;
						// Retries with keeps ignored over ten times the height, e.g. 50000 becomes
						// 500000, so more break candidates can fall inside the limit.
						int ten_pages = 10;
						ignore_keeps = true;
						(EOldFormatResult result2, FSolutionSet set2)
							= m_helper.Step2_GenerateSolutions(rc, stack,
								ten_pages * available_b_p_d,
								at_top_of_page, at_top_of_column, current_column_number,
								ignore_keeps);
						
						SolutionSet = set2;
						// ChooseLast is used on the retry set instead of the scored best choice.
						chosen_one =
							m_helper.ChooseLast(rc, _master_region_b_p_d, region, 
								SolutionSet, main_result_prototype, true);
						
						// Clearing both flags makes the caller treat the forced result as placed
						// content rather than overflow.
						main_result_prototype.no_content = false;
						main_result_prototype.overflow = false;
					}
				}

				// chosen_one is only used when a choice was made.
				if (chosen_one != null)
				{
					// Trimmed before splitting; the break type and keep-with-next count are then
					// read from the same chosen solution.
					m_helper.trim(chosen_one);
					m_helper.splitAtBestSolution(rc, stack, overflow, chosen_one, blocks,current_column_number);
					main_result_prototype.terminating_break_type
						= chosen_one.getLowestBreakType();
					main_result_prototype.keep_with_next_blocks_count
						= chosen_one.KeepWithNextBlocksCount;
				}
			}
		}

		return main_result_prototype;
	}
}
//Formatter1ColNoFootnotes
