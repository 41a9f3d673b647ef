using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.constants;

namespace ibex4.utils;

/// <summary>
/// Aligns a block's formatted lines and blocks vertically, for single- and multi-line blocks alike.
/// </summary>
internal class VerticalAlignmentHelperForFOBlock :Aligner
{
    /// <summary>
    /// Set vertical alignment.
    /// Needs to work correctly for single-line blocks and multi-line blocks.
    /// </summary>
    public void align(FOBlock block)
    {
        // Vertical alignment is only performed on AReferenceArea objects,
        // not on any type of region...
        if (!(block is AReferenceArea))
        {
            return;
        }

        string align = block.get(Ids.DISPLAY_ALIGN).getString(block);
        alignCollection(block, align, block.getFormattedLinesAndBlocksEnumerator());
    }
}
