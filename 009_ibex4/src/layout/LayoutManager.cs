/*
 * Positions block-level children inside their reference area, adjusts them for side floats, and
 * hands whole regions and footnote regions to FPositionAndSplitHelper. ChildPlacer.placeChildren
 * calls PositionChildBlock once per block, passing the container's running block-progression
 * total. PositionChildBlock first computes static geometry through an LTR or RTL routine, then
 * lets block containers place themselves, copies footnotes out, and applies clear and
 * intrusion-displace. Every step writes straight into the block's allocation and content fields,
 * so later steps read or overwrite what earlier ones set, and their order matters.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.properties;
using ibex4.regions;
using ibex4.renderer;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using System;
using ibex4.constants;
namespace ibex4.layout {
	class LayoutManager {
		/// <summary>
		/// Absolutely positioned blocks skip static positioning. Only block containers among them
		/// are placed, through placeBlockPositionedByUser; other absolutely positioned blocks keep
		/// their existing geometry here. The region is read first, before any step runs.
		/// </summary>
		public static void PositionChildBlock(FRenderingContext rc, AreaStack stack, BlockLevelNode block, int cumulativeBlockProgressionDimension, int current_column_number_zerobased) {
			FORegion region = stack.getRegion();
			if (!block.getIsAbsolutelyPositioned()) {
				StaticPositionChildBlockImpl(rc, stack, block, cumulativeBlockProgressionDimension, current_column_number_zerobased);
				if (block is FOBlockContainer) {
					((FOBlockContainer)block).placeBlockNotPositionedByUserButRotated(rc, stack);
				}
			} else if (block is FOBlockContainer) {
				((FOBlockContainer)block).placeBlockPositionedByUser(rc, stack);
			}
			if (block is IContainFootnotes) {
				((IContainFootnotes)block).copyFootnotesToFootnoteRegion(rc, region);
			}
			// Floats themselves are exempt from clearing and side-float narrowing. Clearing runs
			// before the width step, so the width step's overlap tests see any position change
			// that clearing makes.
			if (!(block is FOFloatBase)) {
				moveDownPastFloatsForClear(rc, stack, block);
				changeWidthForFloats(rc, stack, block);
			}
		}
		private static void moveDownPastFloatsForClear(FRenderingContext rc, AreaStack stack, ObjectWithAttributes block) {
			// A value of auto means no clearing and returns at once. Any other specified value is
			// passed unchanged to FloatHelper.adjustForClear, together with the stack's current
			// reference area.
			String clear = block.get(Ids.CLEAR).getSpecifiedWithUnits();
			if ("auto".Equals(clear)) {
				return;
			}
			FloatHelper fh = rc.getFloatHelper();
			ObjectWithAttributes reference_area = stack.getReferenceArea();
			fh.adjustForClear(rc, stack, reference_area, clear, block);
		}
		/// <summary>
		/// Returns the largest intrusion among effectively-left side floats that overlap the block
		/// vertically. It returns 0 when there is no containing reference area, no floats, or no
		/// overlapping left float. Unlike changeWidthForFloats, it finds floats through the block's
		/// own containing reference area, not the stack's. For example, overlapping left floats
		/// intruding 30 and 50 give 50.
		/// </summary>
		public static int getMaxStartIntrusion(FRenderingContext rc, AreaStack stack, ObjectWithAttributes block) {
			int float_intrusion_from_ref_area = 0;
			ObjectWithAttributes containing_ref = block.getContainingReferenceArea();
			if (containing_ref != null) {
				ExtendedList<object> floats_and_anchors = containing_ref.getFloatsDescendantFromThisRefArea();
				if (!ExtendedList<object>.empty(floats_and_anchors)) {
					foreach (ObjectWithAttributes each_float_candidate in floats_and_anchors) {
						if (each_float_candidate is FOFloat_Side) {
							FOFloat_Side this_float = (FOFloat_Side)each_float_candidate;
							if (this_float.getIsEffectivelyLeft(rc)) {
								if (this_float.getOverlapsVertically(stack, block)) {
									int this_float_intrusion = FloatHelper.intrusion(rc, stack, this_float, block);
									if (this_float_intrusion > float_intrusion_from_ref_area) {
										float_intrusion_from_ref_area = this_float_intrusion;
									}
								}
							}
						}
					}
				}
			}
			return float_intrusion_from_ref_area;
		}
		/// <summary>
		/// fo:float moves children. fo:block doesn't really move them,
		/// rather it arranges to make itself smaller, and make its children do different stuff.
		/// </summary>
		/// <param name="rc"></param>
		/// <param name="stack"></param>
		/// <param name="block"></param>
		private static void changeWidthForFloats(FRenderingContext rc, AreaStack stack, ObjectWithAttributes block) {
			ObjectWithAttributes reference_area = stack.getReferenceArea();
			if (reference_area == null) {
				return;
			}
			ExtendedList<object> floats_and_anchors = reference_area.getFloatsDescendantFromThisRefArea();
			if (ExtendedList<object>.empty(floats_and_anchors)) {
				return;
			}
			// For each side, this tracks the deepest intrusion and the float causing it. A later
			// float replaces an earlier one only when it is strictly deeper, so on a tie the first
			// in list order wins. Any side float that is not effectively left counts as end-side.
			int start_intrusion = 0;
			int end_intrusion = 0;
			FOFloat_Side start_side_float = null;
			FOFloat_Side end_side_float = null;
			foreach (ObjectWithAttributes wa__each_float_candidate in floats_and_anchors) {
				if (wa__each_float_candidate is FOFloat_Side) {
					FOFloat_Side this_float = (FOFloat_Side)wa__each_float_candidate;
					if (this_float.getIsEffectivelyLeft(rc)) {
						if (this_float.getOverlapsVertically(stack, block)) {
							int this_float_intrusion = FloatHelper.intrusion(rc, stack, this_float, block);
							if (this_float_intrusion > start_intrusion) {
								start_intrusion = this_float_intrusion;
								start_side_float = this_float;
							}
						}
					} else {
						if (this_float.getOverlapsVertically(stack, block)) {
							int this_float_intrusion = FloatHelper.intrusion(rc, stack, this_float, block);
							if (this_float_intrusion > end_intrusion) {
								end_intrusion = this_float_intrusion;
								end_side_float = this_float;
							}
						}
					}
				}
			}
			if (start_intrusion == 0 && end_intrusion == 0) {
				return;
			}
			// Resolves intrusion-displace. Auto becomes block for reference areas and line
			// otherwise, none stops here, and a table asking for line is treated as block. Only
			// block changes geometry in this method; line and indent return without touching the
			// block.
			String float_attribute = block.get(Ids.INTRUSION_DISPLACE).getSpecifiedWithUnits();
			if ("auto".Equals(float_attribute)) {
				if (block is AReferenceArea) {
					float_attribute = "block";
				} else {
					float_attribute = "line";
				}
			} else if ("none".Equals(float_attribute)) {
				return;
			}
			if ("line".Equals(float_attribute) && block is FOTable) {
				float_attribute = "block";
			}
			if ("line".Equals(float_attribute)) {
				return;
			}
			if ("indent".Equals(float_attribute)) {
				return;
			} else if ("block".Equals(float_attribute)) {
				block.invalidateIndentCaches();
				// If the block fits beside the start float, it moves right and narrows by the
				// intrusion, keeping its right edge fixed. For example, an intrusion of 40 on a
				// block at left 10 with width 500 gives left 50 and width 460, ending at 510
				// either way.
				if (start_intrusion > 0) {
					if (getBlockFitsWithSideFloat(stack, reference_area, block, start_intrusion)) {
						block.allocation_offset_left_edge += start_intrusion;
						block.allocation_ipd -= start_intrusion;
						block.content_ipd -= start_intrusion;
						block.start_encroachment = start_intrusion;
					} else {
						// it doesn't fit, so we move it down past the float
						if (start_side_float != null) {
							int start_float_bottom = start_side_float.getCumulativeOffsetFromReferenceAreaV(stack) + start_side_float.allocation_block_progression_dimension;
							int block_top = block.getCumulativeOffsetFromReferenceAreaV(stack);
							// The extra 1 puts the block's top strictly below the float's bottom.
							// For example, a block top of 100 and a float bottom of 150 give a
							// delta of 51.
							int delta = start_float_bottom - block_top + 1;
							block.allocation_offset_top_edge += delta;
						}
					}
				}
				// The end side only narrows the block; its left edge stays. This test runs after
				// any start-side change, so for a block that is not an FOBlock the fit check sees
				// a width already reduced by the start intrusion. If neither side fits, both
				// deltas add to the top offset.
				if (end_intrusion > 0) {
					if (getBlockFitsWithSideFloat(stack, reference_area, block, end_intrusion)) {
						block.allocation_ipd -= end_intrusion;
						block.content_ipd -= end_intrusion;
						block.end_encroachment = end_intrusion;
					} else {
						if (end_side_float != null) {
							// This value is the end float's bottom edge, its offset plus its
							// block-progression dimension. The delta therefore moves the block to
							// one unit below it, as on the start side.
							int end_float_top = end_side_float.getCumulativeOffsetFromReferenceAreaV(stack) +
								end_side_float.allocation_block_progression_dimension;
							int block_top = block.getCumulativeOffsetFromReferenceAreaV(stack);
							int delta = end_float_top - block_top + 1;
							block.allocation_offset_top_edge += delta;
						}
					}
				}
			}
		} /* changeWidthForFloats */
		/// <summary>
		/// For an FOBlock, the width tested is its own non-inherited inline-progression-dimension:
		/// optimum, else minimum, else 0. Other blocks use allocation_ipd. A block fits only when
		/// offset plus width plus intrusion is strictly less than the reference content width. For
		/// example, offset 0, width 300 and intrusion 100 fit in 500 but not in 400.
		/// </summary>
		private static bool getBlockFitsWithSideFloat(AreaStack stack, ObjectWithAttributes containing_ref, ObjectWithAttributes block, int  float_intrusion_from_ref_area) {
			int block_ipd = 0;
			if (block is FOBlock) {
				if (block.GetHasPropertyNotInherited(Ids.INLINE_PROGRESSION_DIMENSION)) {
					Property bpu = block.get(Ids.INLINE_PROGRESSION_DIMENSION);
					Property width = bpu.get(Ids.OPTIMUM);
					Property height = bpu.get(Ids.MINIMUM);
					if (!width.getIsAuto(block)) {
						block_ipd = width.getMps(block);
					} else if (!height.getIsAuto(block)) {
						block_ipd = height.getMps(block);
					}
				}
				if (block_ipd == 0) {
					block_ipd = 0;
				}
			} else {
				block_ipd = block.allocation_ipd;
			}
			if (block.getCumulativeOffsetFromReferenceAreaH(stack) + block_ipd + float_intrusion_from_ref_area < containing_ref.content_ipd) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Each call creates a fresh Spacing and FPositionAndSplitHelper, so no spacing state
		/// carries between regions. The overflow check runs only when LogOverflow is set, and only
		/// after layout, so it sees overflowBlocks as the helper left it.
		/// </summary>
		public void LayoutRegion(FRenderingContext rc, AreaStack stack, ExtendedList<BlockLevelNode> blocks, ExtendedList<object> overflowBlocks, ExtendedList<FOFootnoteBody> pendingFootnotesGoHere, bool data_is_complete) {
			Spacing spacing = new Spacing(true);
			FPositionAndSplitHelper fpsh = new FPositionAndSplitHelper();
			fpsh.LayoutRegion(stack, overflowBlocks, rc, blocks, spacing, pendingFootnotesGoHere, data_is_complete);
			if (rc.Settings.LogOverflow) {
				FORegion region = stack.getRegion();
				rc.getHyperObjectsOverflowChecker().checkOverflowAndLog(rc, region, overflowBlocks);
			}
		}
		/// <summary>
		/// Follows the same sequence as LayoutRegion but goes through layout_footnotes. The region
		/// is read before layout, and that value is the one used for the overflow check.
		/// </summary>
		public void layout_footnote_region(FRenderingContext rc, AreaStack stack, ExtendedList<BlockLevelNode> blocks, ExtendedList<object> overflowBlocks, ExtendedList<object> pendingFootnotesGoHere, bool data_is_complete) {
			FORegion region = stack.getRegion();
			Spacing spacing = new Spacing(true);
			FPositionAndSplitHelper fpsh = new FPositionAndSplitHelper();
			fpsh.layout_footnotes(stack, overflowBlocks, rc, blocks, spacing, pendingFootnotesGoHere, data_is_complete);
			if (rc.Settings.LogOverflow) {
				rc.getHyperObjectsOverflowChecker().checkOverflowAndLog(rc, region, overflowBlocks);
			}
		}
		/// <summary>
		/// This places a child block but it should probably be used to place any child.
		/// 
		/// This doesn't effect the stack except to look at the top.
		/// 
		/// </summary>
		/// <param name="rc"></param>
		/// <param name="stack"> -- is not altered by this. Used to get the region size and offset.</param>
		/// <param name="block"></param>
		/// <param name="cumulative_block_progression_dimension">block height, not including auto height as if last block_container</param>
		private static void StaticPositionChildBlockImpl(FRenderingContext rc, AreaStack stack, BlockLevelNode block, int cumulative_block_progression_dimension, int current_column_number_zerobased) {
			if (block.traits_rtl) {
				StaticPositionChildBlockImpl_RTL(rc, stack, block, cumulative_block_progression_dimension, current_column_number_zerobased);
			} else {
				StaticPositionChildBlockImpl_LTR(rc, stack, block, cumulative_block_progression_dimension, current_column_number_zerobased);
			}
		}
		/// <summary>
		/// Finds the width the block asks for. A non-auto optimum is used once
		/// getMaxWidthFitsWithinParentWidth has limited it. Otherwise a width from columns or from
		/// a span is tried, counting as specified only if it is positive. If none applies,
		/// requested_ipd stays 0 and the callers take the width from the reference area.
		/// </summary>
		private static InlineProgressionDimensionInfo caclulateInlineProgressionDimension(AreaStack stack, BlockLevelNode block, int current_column_number_zerobased) {
			InlineProgressionDimensionInfo result = new InlineProgressionDimensionInfo();
			Property iprop = block.get(Ids.INLINE_PROGRESSION_DIMENSION).get(Ids.OPTIMUM);
			ObjectWithAttributes block_parent = block.getParent();
			ObjectWithAttributes reference_area = stack.getReferenceArea();
			bool user_didnt_request_a_valid_width = iprop.getIsAuto(block);
			result.requested_ipd = 0;
			result.ipd_specified_by_user = false;
			if (!user_didnt_request_a_valid_width) {
				int user_width = iprop.getMps(block);
				result.requested_ipd = user_width;
				result.ipd_specified_by_user = true;
				int beap = block.getBorderAndPaddingInline();
				result.requested_ipd = block.getMaxWidthFitsWithinParentWidth(block.getIsAbsolutelyPositioned(), result.requested_ipd);
			} else {
				if (block.getCanCalculateOwnWidthFromColumns()) {
					result.requested_ipd = block.getOwnWidthFromColumns();
					if (result.requested_ipd > 0) {
						result.ipd_specified_by_user = true;
					}
				} else if (block.getCanCalculateOwnWidthFromSpan()) {
					result.requested_ipd = block.getOwnWidthFromSpan(current_column_number_zerobased, stack);
					if (result.requested_ipd > 0) {
						result.ipd_specified_by_user = true;
					}
				}
			}
			return result;
		}
		private static void StaticPositionChildBlockImpl_LTR(FRenderingContext rc, AreaStack stack, BlockLevelNode block, int cumulative_block_progression_dimension, int current_column_number_zerobased) {
			block.PreProcessBeforeCalculatingIndents(rc);
			ObjectWithAttributes block_parent = block.getParent();
			ObjectWithAttributes reference_area = stack.getReferenceArea();
			InlineProgressionDimensionInfo ipd_info = caclulateInlineProgressionDimension(stack, block, current_column_number_zerobased);
			int parent_indent_start =0;
			if (block_parent != null) {
				// When the stack has a normal-flow reference area, a footnote-body parent is
				// reattached to it. This changes the tree itself, not just this calculation, and
				// it happens before the parent's indent is read.
				if (block_parent is FOFootnoteBody) {
					NormalFlowReferenceArea np = stack.getNormalFlowReferenceArea(false);
					if (np != null) {
						block_parent.setParent(np);
					}
				}
				if (!(block_parent is AReferenceArea)) {
					// Otherwise the indent gets applied twice.
					parent_indent_start = block_parent.GetIndentStart();
				}
			}
			int indent_start = block.GetIndentStart();
			int indent_end = block.GetIndentEnd();
			int border_and_padding_before = block.getBorderAndPaddingBefore();
			int border_and_padding_after = block.getBorderAndPaddingAfter();
			int border_and_padding_start = block.getBorderAndPaddingStart();
			int border_and_padding_end = block.getBorderAndPaddingEnd();
			int start_edges = border_and_padding_start;
			int end_edges = border_and_padding_end;
			if (block is AReferenceArea) {
				// Left positions can be specified by user in absolutely positioned areas
				block.setBlockProgressionDimensionIfSpecified(false);
			}
			// The top edge is the container's running total plus this block's resolved
			// space-before. For example, a total of 120 and a space-before of 6 put the block at
			// 126.
			block.allocation_offset_top_edge = cumulative_block_progression_dimension + block.space_before;
			int rotation_degrees = block.getRotationDegreesChecked();
			// Without a requested width, the content width is the full reference width when that
			// area is a BlockLevelAspect. Otherwise it is the reference width less both indents,
			// so 600 with indents 40 and 20 gives 540. Border and padding are then added around
			// it.
			if (rotation_degrees == 0 || 180 == rotation_degrees) {
				if (!ipd_info.ipd_specified_by_user) {
					if (reference_area is BlockLevelAspect) {
						block.content_ipd = reference_area.content_ipd;
					} else {
						block.content_ipd = reference_area.content_ipd - indent_start - indent_end;
					}
				} else {
					block.content_ipd = ipd_info.requested_ipd;
				}
				block.allocation_ipd = block.content_ipd + start_edges + end_edges;
				block.allocation_block_progression_dimension = block.content_block_progression_dimension + border_and_padding_before +
					border_and_padding_after;
				// The left offset is first taken relative to the parent, then re-expressed from
				// the allocation edge. For example, indent 40, parent indent 25 and start edges 5
				// give a content offset of 15, an allocation offset of 10, and a final content
				// offset of 5.
				if (!block.GetStartOrEndIndentApplies()) {
					block.content_offset_left_edge = 0;
					block.allocation_offset_left_edge = block.content_offset_left_edge - start_edges;
				} else {
					block.content_offset_left_edge = indent_start - parent_indent_start;
					block.allocation_offset_left_edge = block.content_offset_left_edge - start_edges;
				}
				block.content_offset_left_edge -= block.allocation_offset_left_edge;
				block.allocation_offset_top_edge = cumulative_block_progression_dimension + block.space_before;
				block.content_offset_top_edge = border_and_padding_before;
				// At 180 degrees, the content origin moves to the far corner of the content box
				// before the rotation is recorded.
				if (180 == rotation_degrees) {
					block.content_origin_offset_x = block.content_offset_left_edge + block.content_ipd;
					block.content_origin_offset_y = block.content_offset_top_edge + block.content_block_progression_dimension;
					block.content_rotation_ccw_degrees = 180;
				}
			} else if (90 == rotation_degrees || 270 == rotation_degrees) {
				// For quarter turns the axes swap. A requested width becomes the block-progression
				// size, and the inline allocation spans the reference width less the indents, plus
				// the edges.
				if (ipd_info.ipd_specified_by_user) {
					block.content_ipd = ipd_info.requested_ipd;
					block.allocation_block_progression_dimension = block.content_ipd + start_edges + end_edges;
					block.allocation_ipd = reference_area.content_ipd - indent_start - indent_end + start_edges + end_edges;
					block.content_block_progression_dimension = block.allocation_ipd - border_and_padding_before - end_edges;
				} else {
					// The length along the rotated axis fills what is left of an anchor. The
					// anchor is the first reference area in the reversed parent list, other than
					// the block, with a non-zero content height; failing that, it is the
					// containing region. For example, an anchor height of 1000 and a top offset of
					// 200 give 800.
					block.allocation_ipd = reference_area.content_ipd;
					block.content_block_progression_dimension = reference_area.content_ipd - indent_start - indent_end;
					// need to find an anchor
					ObjectWithAttributes last = block.getParent();
					ExtendedList<ObjectWithAttributes> list = block.getParentsToRegion().Reversed();
					ObjectWithAttributes ref_anchor = null;
					foreach (ObjectWithAttributes list_item in list) {
						if (list_item != block && list_item is AReferenceArea) {
							if (list_item.content_block_progression_dimension != 0) {
								ref_anchor = list_item;
								break;
							}
						}
					}
					if (ref_anchor == null) {
						ref_anchor = block.getContainingRegion();
					}
					block.allocation_block_progression_dimension =
						ref_anchor.content_block_progression_dimension - block.allocation_offset_top_edge;
					block.content_ipd = block.allocation_block_progression_dimension;
				}
				block.setBPDLocked(true);
			}
			// This runs for every rotation and replaces the allocation left offset set in the
			// unrotated branch. It uses the indent difference whether or not
			// GetStartOrEndIndentApplies held.
			int offsetting_hack = indent_start - parent_indent_start;
			block.allocation_offset_left_edge = offsetting_hack - start_edges;
			// Quarter-turn origins are measured from the allocation left edge.
			// content_offset_top_edge is assigned only in the unrotated branch, so here it holds
			// whatever value the block already had.
			if (90 == rotation_degrees) {
				block.content_origin_offset_x = indent_start - block.allocation_offset_left_edge;
				block.content_origin_offset_y = block.content_offset_top_edge + border_and_padding_before + block.content_ipd;
				block.content_rotation_ccw_degrees = 90;
			} else if (270 == rotation_degrees) {
				block.content_origin_offset_x = indent_start - block.allocation_offset_left_edge + block.content_block_progression_dimension;
				block.content_origin_offset_y = -block.content_offset_top_edge - border_and_padding_before;
				block.content_rotation_ccw_degrees = 270;
			}
		} 
		private static void StaticPositionChildBlockImpl_RTL(FRenderingContext rc, AreaStack stack, BlockLevelNode block, int cumulative_block_progression_dimension, int current_column_number_zerobased) {
			block.PreProcessBeforeCalculatingIndents(rc);
			ObjectWithAttributes block_parent = block.getParent();
			ObjectWithAttributes reference_area = stack.getReferenceArea();
			InlineProgressionDimensionInfo ipd_info = caclulateInlineProgressionDimension(stack, block, current_column_number_zerobased);
			int indent_start = block.GetIndentStart();
			int indent_end = block.GetIndentEnd();
			int border_and_padding_before = block.getBorderAndPaddingBefore();
			int border_and_padding_after = block.getBorderAndPaddingAfter();
			int border_and_padding_start = block.getBorderAndPaddingStart();
			int border_and_padding_end = block.getBorderAndPaddingEnd();
			int start_edges = border_and_padding_start;
			int end_edges = border_and_padding_end;
			int parent_indent_start = 0;
			int parent_indent_end = 0;
			// Unlike the LTR routine, this one does not reattach footnote-body parents, and it
			// also reads the parent's end indent.
			if (block_parent != null) {
				if (!(block_parent is AReferenceArea)) {
					// Otherwise the indent gets applied twice.
					parent_indent_start = block_parent.GetIndentStart();
					parent_indent_end = block_parent.GetIndentEnd();
				}
			}
			if (block is AReferenceArea) {
				// Left positions can be specified by user in absolutely positioned areas
				block.setBlockProgressionDimensionIfSpecified(false);
			}
			block.allocation_offset_top_edge = cumulative_block_progression_dimension + block.space_before;
			int rotation_degrees = block.getRotationDegreesChecked();
			// In right-to-left text the left side is the end side, so the left offset comes from
			// the end indents. For example, an end indent of 30 under a parent's 10 gives a px of
			// 20.
			int px = indent_end - parent_indent_end;
			if (rotation_degrees == 0 || 180 == rotation_degrees) {
				if (!ipd_info.ipd_specified_by_user) {
					if (reference_area is BlockLevelAspect) {
						block.content_ipd = reference_area.content_ipd;
					} else {
						block.content_ipd = reference_area.content_ipd - indent_start - indent_end;
					}
				} else {
					block.content_ipd = ipd_info.requested_ipd;
				}
				block.allocation_ipd = block.content_ipd + end_edges + start_edges;
				block.allocation_block_progression_dimension = block.content_block_progression_dimension + border_and_padding_before + border_and_padding_after;
				// This offset is not gated by GetStartOrEndIndentApplies. With px 20 and end edges
				// 4, the allocation offset is 16 and the content offset becomes 4.
				block.content_offset_left_edge = px;
				block.allocation_offset_left_edge = block.content_offset_left_edge - end_edges;
				block.content_offset_left_edge -= block.allocation_offset_left_edge;

				block.allocation_offset_top_edge = cumulative_block_progression_dimension + block.space_before;
				block.content_offset_top_edge = border_and_padding_before;
				if (180 == rotation_degrees) {
					block.content_origin_offset_x = block.content_offset_left_edge + block.content_ipd;
					block.content_origin_offset_y = block.content_offset_top_edge + block.content_block_progression_dimension;
					block.content_rotation_ccw_degrees = 180;
				}
			} else if (90 == rotation_degrees || 270 == rotation_degrees) {
				if (ipd_info.ipd_specified_by_user) {
					block.content_ipd = ipd_info.requested_ipd;
					block.allocation_block_progression_dimension = block.content_ipd + end_edges + start_edges;
					block.allocation_ipd = reference_area.content_ipd - indent_start - indent_end + end_edges + start_edges;
					// This subtracts start_edges, where the LTR routine subtracts end_edges.
					block.content_block_progression_dimension = block.allocation_ipd - border_and_padding_before -
						start_edges;
				} else {
					block.allocation_ipd = reference_area.content_ipd;
					block.content_block_progression_dimension = reference_area.content_ipd - indent_start - indent_end;
					// need to find an anchor
					ObjectWithAttributes last = block.getParent();
					ExtendedList<ObjectWithAttributes> list = block.getParentsToRegion().Reversed();
					ObjectWithAttributes ref_anchor = null;
					foreach (ObjectWithAttributes list_item in list) {
						if (list_item != block && list_item is AReferenceArea) {
							if (list_item.content_block_progression_dimension != 0) {
								ref_anchor = list_item;
								break;
							}
						}
					}
					if (ref_anchor == null) {
						ref_anchor = block.getContainingRegion();
					}
					block.allocation_block_progression_dimension =
						ref_anchor.content_block_progression_dimension - block.allocation_offset_top_edge;
					block.content_ipd = block.allocation_block_progression_dimension;
				}
				block.setBPDLocked(true);
			}
			// This is recomputed from px for every rotation. The quarter-turn origins below still
			// use indent_start, as in the LTR routine.
			block.allocation_offset_left_edge = px - end_edges;
			if (90 == rotation_degrees) {
				block.content_origin_offset_x = indent_start - block.allocation_offset_left_edge;
				block.content_origin_offset_y = block.content_offset_top_edge + border_and_padding_before + block.content_ipd;
				block.content_rotation_ccw_degrees = 90;
			} else if (270 == rotation_degrees) {
				block.content_origin_offset_x = indent_start - block.allocation_offset_left_edge + block.content_block_progression_dimension;
				block.content_origin_offset_y = -block.content_offset_top_edge - border_and_padding_before;
				block.content_rotation_ccw_degrees = 270;
			}
		}
	} /* LayoutManager */
}
