using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.constants;


namespace ibex4.utils;

/// <summary>
/// Aligns only the child blocks, never lines inside them, and does nothing when there are no
/// children.
/// </summary>
internal class VerticalAlignmentHelperForBlockWithBlockLevelChildren :Aligner
{
    /// <summary>
    /// Does not align lines within a block.
    /// </summary>
    public void align(BlockWithBlockLevelChildren block_w_block_level_children)
    {
        // Vertical alignment is only performed on AReferenceArea objects,
        // not on any type of region...
        if (!(block_w_block_level_children is AReferenceArea))
        {
            return;
        }

        if (block_w_block_level_children.empty())
        {
            return;
        }

        string align = block_w_block_level_children.get(Ids.DISPLAY_ALIGN).getString(
            block_w_block_level_children);

        alignCollection(
            block_w_block_level_children,
            align,
            block_w_block_level_children.GetEnumerator());
    }
}
