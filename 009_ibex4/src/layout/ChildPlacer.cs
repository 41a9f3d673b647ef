using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;
namespace ibex4.layout {
	internal class ChildPlacer {
		/// <summary>
		/// 
		/// I don't think I place boxes that are floats that don't push content down.
		/// instead I sort of let them apply only on the edges.
		/// 
		/// returns true if it should keep going with lots more blocks in there
		/// and false if it should stop formatting because there are too many.
		/// </summary>
		/// <param name="rc"></param>
		/// <param name="stack"></param>
		/// <returns></returns>
		public static bool placeChildren(FRenderingContext rc, AreaStack stack, int bpd_limit, bool discardOverflow, Spacing spacing, IParentOfBlockOrInlineLevelNodeList parent_of_children, FOBlock formatted_elements_container, int CurrentColumnNumberZeroBased) {
			BlockLevelNode last_block = null;
			bool keep_going = true;
			ExtendedList<BlockOrInlineLevelNode> work_list = new ExtendedList<BlockOrInlineLevelNode>();
			work_list.add_range(parent_of_children.getCopyOfChildList());
			int sn = 0;
			while (!work_list.empty()) {
				BlockOrInlineLevelNode blo = work_list.remove_first();
				blo.calcTraits();
				if (blo is FInlineLevelNode) {
					FInlineLevelNode fo = (FInlineLevelNode)blo;
					if (!(blo is InlineMarker)) {
						// Inline markers are left out, so sequence numbers count only real inline
						// content.
						fo.sequence_number_ignoring_inline_markers = sn++;
					}
					Placer placer = InlinePlacerFactory.make(blo);
					if (placer != null) {
						// On reformatting, such as after a split, new edges are generated before
						// placement.
						if (fo.num_times_formatted > 0) {
							fo.generateNewEdges(rc);
						}
						fo.num_times_formatted++;
						fo.getOwnBackgroundFromNested();
						FInlineLevelNode was_not_formatted = placer.PlaceNormally(rc, stack, spacing, last_block,blo, CurrentColumnNumberZeroBased);
						// A line left on the stack by the placer is popped, so the next block sees
						// the enclosing area.
						if (stack.peek() is FFOLine) {
							stack.pop();
						}
						{
							// An unplaced remainder is processed next and also inserted into the
							// parent's child list after the original.
							if (was_not_formatted != null) {
								work_list.push_front(was_not_formatted);
								parent_of_children.insert_after(blo, was_not_formatted);
							}
						}
					}
				} else {
					// A block ends the current paragraph, so the last line is aligned and closed
					// first.
					formatted_elements_container.AlignAndSpaceOutLastLineOfPara(rc, stack);
					formatted_elements_container.setActiveLine(null);
					BlockLevelNode block = (BlockLevelNode)blo;
					block.start_encroachment =0;
					block.invalidateIndentCaches();
					if (spacing != null) {
						spacing.update(last_block, block, last_block == null);
						block.space_before = (spacing.getResolvedSpace());
					}
					ObjectWithAttributes ref_area = stack.getReferenceArea();
					LayoutManager.PositionChildBlock(rc, stack, block, formatted_elements_container.cumulative_block_progression_dimension, CurrentColumnNumberZeroBased);
					formatted_elements_container.push_back_formatted_element(block);
					Spacing child_spacing =null;
					if (spacing != null) {
						child_spacing = spacing.spawnChild(block);
					}
					int child_limit = block.getBlockProgressionDimensionLimit();
					bool discardOverflow1 = block.getDiscardOverflow(rc);
					block.positionChildBlocks(rc, stack, child_limit,
						discardOverflow1, child_spacing, CurrentColumnNumberZeroBased);
					// The space after the block's last child is folded into the space after the
					// block itself.
					if (spacing != null) {
						spacing.absorbSpaceAfterFromLastChild(rc, child_spacing, block);
					}
					// Absolutely positioned blocks take up no flow space, and they never stop the
					// region or become last_block.
					if (!block.getIsAbsolutelyPositioned()) {
						int ret = block.allocation_block_progression_dimension +
							block.space_before + block.space_after;
						formatted_elements_container.cumulative_block_progression_dimension += ret;
						if (getCanStopFormattingBecauseOffRegion(stack, bpd_limit, blo, blo.getCumulativeOffsetFromReferenceAreaV(stack))) {
							keep_going = false;
							break;
						}
						last_block = block;
					}
				}
			}
			if (formatted_elements_container.getFormattedLinesAndBlocksCount() > 0) {
				formatted_elements_container.populateEmptyLines();
			}
			return keep_going;
		}
		public static bool getCanStopFormattingBecauseOffRegion(AreaStack stack, int height_limit, ObjectWithAttributes block, int blockCumulativeOffsetFromReferenceAreaV) {
			// The test point is the bottom edge of the block.
			return getCanStopFormattingBecausePointIsOffRegion(stack, height_limit, block, blockCumulativeOffsetFromReferenceAreaV + block.allocation_block_progression_dimension);
		}
		/**
		 * Checks: <br/>
		 * - Should not be inside a table footer area (so it prints something) <br/>
		 * - That the height_limit has not been set <br/>
		 * - That the block does not have some weird rotation.
		 * ( if you rotate something upward and claim it starts off the top of the page you are likely to be right ) <br/>
		 * - Check your region is not some weird limited area. <br/>
		 * - Then finally check the math on where the bottom of the block is and if it is off the bottom we are done.
		 *
		 * @param stack
		 * @param height_limit
		 * @param block
		 * @param depth_down_region
		 * @return true if we should stop this region and move to the next.
		 */
		public static bool getCanStopFormattingBecausePointIsOffRegion(AreaStack stack, int height_limit, ObjectWithAttributes block, int depth_down_region) {
			if (stack.getInsideTableFooter()) {
				return false;
			}
			// An explicit limit (anything other than int.MaxValue) is enforced elsewhere, so this
			// check never stops the region.
			if (height_limit != int.MaxValue) {
				return false;
			}
			if (block.getCumulativeRotationDegreesFromRegion() != 0) {
				return false;
			}
			FORegion region = stack.getRegion();
			if (region == null) {
				return false;
			}
			if (region is LimitedRegion) {
				return false;
			}
			// The region ends only when the point goes strictly past the region's height.
			if (depth_down_region > region.allocation_block_progression_dimension) {
				return true;
			}
			return false;
		}
	}
}
