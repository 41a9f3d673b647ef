using ibex4.collections;
using ibex4.formatters;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.properties;
using ibex4.regions;
using ibex4.renderer;
using ibex4.visitors;
using ibex4.constants;

namespace ibex4.layout
{	
	/// <summary>
	/// manages writing to a specified area of a region.
	/// records the state of the unwritten parts of that section of a document
	/// for future use in pagescheduling.
	/// </summary>
	internal class PageLayoutManager
	{
		/// <summary>
		/// Lays out a body region's normal blocks and footnotes; footnotes that do not fit are
		/// flagged as carried over from the previous page.
		/// </summary>
		public void layoutBodyRegion(
			FRenderingContext rc,
			AreaStack stack,
			FLogicalPage page,
			ExtendedList<object> OverflowBlocks,
			ExtendedList<FOFootnoteBody> PendingFootnotesGoHere,
			bool data_is_complete)
		{

			FORegion region = stack.getRegion();

			if (region == null)
			{
				return;
			}

			// early termination: only lay out a region if there are
			// blocks, footnotes or before floats to lay out.
			if (ExtendedList<BlockLevelNode>.empty(region.getUnpositionedNormalBlocks()) &&
					ExtendedList<FOFootnoteBody>.empty(region.getUnpositionedFootnoteBlocks()) &&
				ExtendedList<FOFloat_Before>.empty(region.getUnpositionedBeforeFloats()))
			{
				FormattingResult r = new FormattingResult();
				r.no_content = true;
				rc.setLastFormattingResult(r);
				return;
			}

			// body regions require layout objects layed out within them.
			LayoutManager box = new LayoutManager();
			// next three lines setup the reference area for the child elements
			// of the flow object.
			MainReferenceArea main_reference_area = region.getMainReferenceArea();
			main_reference_area.setAreaFieldsAndColorsFrom(region, true, false);
			// The main reference area must take the region's size before layout, otherwise
			// children would be measured against stale dimensions.
			main_reference_area.allocation_block_progression_dimension =
				main_reference_area.content_block_progression_dimension =
			  region.content_block_progression_dimension;
			main_reference_area.allocation_ipd =
			main_reference_area.content_ipd =
			  region.content_ipd;
			// Step 8 of LM, page 65.
			ExtendedList<BlockLevelNode> unpositioned_normal_blocks = region.getUnpositionedNormalBlocks();

			// Must run before LayoutRegion so that the final progression sees the promoted breaks.
			promoteAnyBreakAftersOnLastChildren(region, unpositioned_normal_blocks);
			box.LayoutRegion(
				rc, 
				stack, 
				unpositioned_normal_blocks,
				OverflowBlocks, PendingFootnotesGoHere, data_is_complete);
			region.performPostLayoutExpansionAndAlignment(rc);
			// fill in footnote reference area.
			if (!region.getFootnoteReferenceArea().empty() && region.getHeightOfFootnotes() > 0)
			{
				layoutFootnotes(rc, page, region);
			}
			// now handle any footnotes which fall off the end of the page.
			foreach (FOFootnoteBody fob in PendingFootnotesGoHere)
			{
				fob.containingFootnote.setPendingFromPreviousPageFlag(true);
			}
		}

		/// <summary>
		/// Lays out non-body regions on the page, and also body regions when a blank page is being
		/// forced.
		/// </summary>
		public void LayoutStaticRegions(FLogicalPage page)
		{
            //
            //   NOTE!: If a static region's placement depends on another region, then
            //   we are not going to get a result
            //

            // contained to prevent progressions occurring
            ExtendedList<object> body_regions = page.getBodyRegions();
			// rc to be used for all regions in this page
			FRenderingContext rc = page.getRC();

			foreach (FORegion region in page.getUsedRegions())
			{
				if (!region.empty())
				{
					if ((body_regions == null) ||
							(!body_regions.contains(region)) ||
						rc.getAssembler().getForcingBlankPage())
					{
						// body regions require layout objects layed out
						// within them.
						LayoutManager box = new LayoutManager();
						AreaStack stack =
							new AreaStack(page.getPageViewportArea(),
							  page.getPageReferenceArea(), region);
						ExtendedList<BlockLevelNode> unpositioned_normal_blocks =
							region.getUnpositionedNormalBlocks();
						// The flow routing is set for each region before its layout, since one
						// rendering context is shared across all regions.
						rc.setCurrentFlowRouting(region.getFlowRouting(rc));

						box.LayoutRegion(rc, stack, unpositioned_normal_blocks, null, null, true);

						region.ApplyFinalBidiToRegion(rc);
						region.performPostLayoutExpansionAndAlignment(rc);
						reportOverflows(region);
					}
				}
			}
		}

		private void reportOverflows(FORegion region)
		{
			IVisitor visitor = new OverflowReportingVisitor();
			region.accept(visitor);
		}

		private void layoutFootnotes
				(FRenderingContext rc,
				FLogicalPage page,
				FORegion region)
		{

			FootnoteReferenceArea footnote_area = region.getFootnoteReferenceArea();
			int height = region.getHeightOfFootnotes();
			// positions the footnote area at the correct position in the region.
			footnote_area.allocation_offset_top_edge =
					region.allocation_block_progression_dimension - height;
			// gives the footnote area the correct height.
			footnote_area.allocation_block_progression_dimension =
			  footnote_area.content_block_progression_dimension = height;
		}

		/// <summary>
		///  At the start of pagination, we need to take into consideration
		/// break-after and promote required break befores to the first
		/// block on the next page. If we do not do this here, then the
		/// final progression will not take these into consideration, and
		/// could terminate with an extra empty frame which is not required.
		/// </summary>
		/// <param name="children"></param>
		private void promoteAnyBreakAftersOnLastChildren(ObjectWithAttributes container, ExtendedList<BlockLevelNode> children)
		{

			if (ExtendedList<BlockLevelNode>.empty(children))
			{
				return;
			}
			BreakAfterPromotionVisitor bapv = new BreakAfterPromotionVisitor();
			children.accept(bapv);

			// if we have completed the rendering (i.e. no following pages required), then
			// remove the break before after calculating the written height of the current
			// area.
			if ((container != null) && (container.getCompletelyLoaded()))
			{
				BlockLevelNode last_block = children.last();
				if (last_block.GetHasPropertyNotInherited(Ids.BREAK_AFTER))
				{
					last_block.setPropertyToNull(Ids.BREAK_AFTER);
				}
			}
		}

		
	}

}
