/*
 * Records a block-level node with its column number and depth.
 */
using ibex4.formattingobjects;

namespace ibex4.hyperobjects;

internal class BlockInColumn
{
    public BlockLevelNode block;
    public int column_number;
    public int depth;
}
