/*
 * Collects footnote information from layout solutions by running visitors over them, and builds
 * extra page-split candidates placed relative to footnote anchors. Each collecting method creates
 * an empty list, hands it to a visitor that fills it during the walk, and returns it.
 * GenerateSolutionsAtAnchorPoints combines both steps. For each incoming solution it gets the
 * anchors reported by the orphan visitor. It then asks the FormatHelper for new solutions at a
 * height derived from each anchor's vertical offset, and labels and gathers every non-empty
 * result.
 */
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

class FootnoteAssist
{
	/// <summary>
	/// Get the footnote numbers of footnotes whose anchor was placed
	/// as an AreaUnit in the supplied region.
	/// 
	/// This should be called for the real FORegion, that was used to create the 
	/// conical staircase, not entries in the staircase.
	/// </summary>
	/// <param name="real_region">The REAL region: see description.</param>
	internal static ExtendedList<int> getListOfFoonoteIdsWithAnchorsPlacedInRegion(FORegion real_region)
	{
		ExtendedList<int> answer = new ExtendedList<int>();
		IVisitor visitor = new GetFootnoteAnchorsNumbersInRegionVisitor(answer);
		// The walk starts at the region's main reference area rather than at the region itself.
		real_region
			.getMainReferenceArea()
			.accept(visitor);
		return answer;
	}

	/// <summary>
	/// Same collection as above, but over one solution; a null solution gives an empty list.
	/// </summary>
	internal static ExtendedList<int> getListOfFoonoteIdsWithAnchorsPlacedInSolution(FSolution solution)
	{
		ExtendedList<int> answer = new ExtendedList<int>();
		IVisitor visitor = new GetFootnoteAnchorsNumbersInRegionVisitor(answer);
		if (solution!=null)
		{
			solution.accept(visitor);
		}
		return answer;
	}

	internal static ExtendedList<FootnoteAnchor> getOrphanedAnchors(
		FRenderingContext rc,
		MainReferenceArea mra,
		FSolution solution)
	{
		ExtendedList<FootnoteAnchor> answer = new ExtendedList<FootnoteAnchor>();
		IVisitor visitor = new GetFootnoteAnchorsInsideMainReferenceAreaWithKeepInfo(rc, mra, answer);
		solution.accept(visitor);
		return answer;
	}

	/// <summary>
	/// Returns only the new solutions; Formatter1ColFootnotes.TryWithNFootnotes appends them to its
	/// own set.
	/// </summary>
	internal static ExtendedList<FSolution> GenerateSolutionsAtAnchorPoints(FRenderingContext rc,
	MainReferenceArea mra, FSolutionSet InSolutionSet,FormatHelper m_helper, bool at_top_of_page,
		 bool at_top_of_column,
		int current_column_number,
		AreaStack stack)
	{
		ExtendedList<FSolution> answer = new ExtendedList<FSolution>();
		foreach (FSolution sol in InSolutionSet)
		{
			ExtendedList<FootnoteAnchor> orphaned_anchors
				= FootnoteAssist.getOrphanedAnchors(rc, mra, sol);
			int count_anchors_done = 0;
			foreach (FootnoteAnchor anchor in orphaned_anchors)
			{
				int cum_from_body = anchor.getCumulativeOffsetFromNFRA_V();

				int[] offsets = { -1400 };
				for (int i = 0; i < offsets.Length; ++i)
				{
					// Worked example: an anchor at offset 20000 from the normal-flow area with the
					// single offset -1400 gives a split height of 18600.
					int height_of_split = cum_from_body + offsets[i];

					FSolutionSet newSolutionSet = m_helper.CreateSolutions(rc, stack, height_of_split,
						at_top_of_page, at_top_of_column, current_column_number).Item2;
					if (!newSolutionSet.Empty())
					{
						// important, let it know what it is !
						foreach(FSolution s in newSolutionSet)
						{
							// The label records its origin, e.g.
							// "just-above-7-anchornum-0-offset--1400" for solution id 7, first
							// anchor.
							s.comment = "just-above-"+sol.id+"-anchornum-"+count_anchors_done+"-offset-"+offsets[i];
						}
						answer.AddRange(newSolutionSet);
					}
				}
				// Counts every anchor, even those that produced no solutions, so the label index
				// matches the anchor's position in the orphan list.
				++count_anchors_done;
			}
		}
		return answer;
	}
}
