/*
 * Collects the blocks covered by one change bar and works out, for a given normal flow reference
 * area, the vertical band the bar spans. Blocks are added as content is processed, and the list
 * can be cleared between uses. updateDimensions walks that list and keeps only blocks in the given
 * area. It then sets the bar's top offset and height, and whether it should be drawn at all.
 */
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.regions;
using System;

namespace ibex4.renderer {
    /// <summary>
    /// <para>A ChangeBar records the blocks it covers and works out its vertical extent
    /// within a normal flow reference area.</para>
    /// </summary>
    internal class ChangeBar : ObjectWithAttributes, IAnObjectWithBorders {
        /// <summary>
        /// Set by updateDimensions; stays false when no listed block lies in the area passed in,
        /// including when the list is empty.
        /// </summary>
        private bool _should_be_rendered;
        private readonly ExtendedList<object> _objects_inside_change_bar = new();

        public ChangeBar(FRenderingContext rc) : base(rc) {
        }

        public bool getShouldBeRendered() {
            return _should_be_rendered;
        }

        public void clearBlocksList() {
            _objects_inside_change_bar.clear();
        }

        public void addBlock(ObjectWithAttributes block) {
            _objects_inside_change_bar.push_back(block);
        }

        /// <summary>
        /// Builds the union of the matching blocks' vertical spans: a block at offset 10 with
        /// height 5, then one at 30 with height 8, gives top 10 and height max(38, 15) - 10 = 28.
        /// The first match sets the span outright, and each later match can only widen it.
        /// </summary>
        public void updateDimensions(NormalFlowReferenceArea containing_nfra) {
            _should_be_rendered = false;
            if(ExtendedList<object>.empty(_objects_inside_change_bar)) {
                return;
            }
            var found_first_match = false;
            foreach(ObjectWithAttributes block in _objects_inside_change_bar) {
                if(block.getContainingNFRA() == containing_nfra) {
                    var cumulative_offset = block.getCumulativeOffsetFromNFRA_V();
                    block.getContainingReferenceArea();
                    var fo_line = block.getContainingLine();
                    // A deferred line adds its cached top offset to the block's offset from the
                    // area.
                    if(fo_line != null && fo_line.bIsDeferred) {
                        cumulative_offset += fo_line.cached_top_offset;
                    }
                    if(!found_first_match) {
                        allocation_offset_top_edge = cumulative_offset;
                        allocation_block_progression_dimension = block.allocation_block_progression_dimension;
                        _should_be_rendered = true;
                        found_first_match = true;
                    } else {
                        var this_block_bottom = cumulative_offset + block.allocation_block_progression_dimension;
                        var running_change_bar_bottom = allocation_offset_top_edge + allocation_block_progression_dimension;

                        allocation_offset_top_edge = Math.Min(allocation_offset_top_edge, cumulative_offset);
                        allocation_block_progression_dimension = Math.Max(this_block_bottom, running_change_bar_bottom) - allocation_offset_top_edge;
                    }
                }
            }
        }
    }
}
