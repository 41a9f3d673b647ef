using System;
using System.Collections;
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.logical;

namespace ibex4.utils;

/// <summary>
/// Shifts every non-absolutely-positioned child down by the same amount so the group sits at the
/// bottom or centre.
/// </summary>
internal abstract class Aligner
{
    /// <summary>
    /// Absolutely positioned block containers are excluded both from the measurement and from the
    /// shift.
    /// </summary>
    protected void alignCollection(ObjectWithAttributes container, string align, IEnumerator? enumerator)
    {
        if (enumerator == null)
        {
            return;
        }

        ExtendedList<object> formatted_blocks = new ExtendedList<object>();

        ListSelector selector = Selectors.selectorExcludingAbsolultelyPositionBlockContainers;
        while (enumerator.MoveNext())
        {
            object o = enumerator.Current;
            if (selector.include_in_subset(o))
            {
                formatted_blocks.push_back(o);
            }
        }

        if (ExtendedList<object>.empty(formatted_blocks))
        {
            return;
        }

        // middle/bottom...
        if ("after".Equals(align) || "center".Equals(align))
        {
            // Get the BPD of the parent...
            int container_bpd = container.content_block_progression_dimension;

            // How does the above compare to the parent's CBPD???
            ObjectWithAttributes? child = (ObjectWithAttributes)formatted_blocks.last_untyped();
            // Content bottom is the last child's top offset plus its height, e.g. container 1000,
            // top 200, height 500 gives 300 spare.
            int child_bpd = child.allocation_offset_top_edge + child.allocation_block_progression_dimension;
            int difference = container_bpd - child_bpd;
            // The last child's space-after is taken from the spare room here, but not in the
            // list-based overload.
            difference -= child.space_after;

            // More to the middle, go middle...
            if ("center".Equals(align))
            {
                // Centre uses half the spare room; integer division drops the remainder, e.g. 301
                // gives 150.
                difference /= 2;
            }

            // If some space exists, adjust! All the top offsets must be set before the
            // block can be drawn...
            if (difference > 0)
            {
                // Negative or zero spare, meaning the content fills or overflows the container,
                // leaves offsets unchanged.
                foreach (object o in formatted_blocks)
                {
                    ((ObjectWithAttributes)o).allocation_offset_top_edge += difference;
                }
            }
        }
    }

    /// <summary>
    /// List-based version; unlike the enumerator version it does not subtract the last child's
    /// space-after.
    /// </summary>
    protected void alignCollection(ObjectWithAttributes container, string align,
        ExtendedList<object> blocks)
    {
        if (ExtendedList<object>.empty(blocks))
        {
            return;
        }

        ExtendedList<object>? formatted_blocks = blocks.subset(ibex4.collections.Selectors.selectorExcludingAbsolultelyPositionBlockContainers);

        if (formatted_blocks == null || formatted_blocks.empty())
        {
            return;
        }

        // middle/bottom...
        if ("after".Equals(align) || "center".Equals(align))
        {
            // Get the BPD of the parent...
            int container_bpd = container.content_block_progression_dimension;

            // How does the above compare to the parent's CBPD???
            ObjectWithAttributes? child = (ObjectWithAttributes)formatted_blocks.last_untyped();
            int child_bpd = child.allocation_offset_top_edge + child.allocation_block_progression_dimension;
            int difference = container_bpd - child_bpd;

            // More to the middle, go middle...
            if ("center".Equals(align))
            {
                // Centre uses half the spare room, rounded down by integer division.
                difference /= 2;
            }

            // If some space exists, adjust! All the top offsets must be set before the
            // block can be drawn...
            if (difference > 0)
            {
                foreach (object o in formatted_blocks)
                {
                    ((ObjectWithAttributes)o).allocation_offset_top_edge += difference;
                }
            }
        }
    }
}
