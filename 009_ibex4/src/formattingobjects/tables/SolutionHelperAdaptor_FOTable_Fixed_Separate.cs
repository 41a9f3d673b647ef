/*
 * After a fixed-header table with separate borders is split, applies the header and footer
 * omit-on-break rules, then drops the head fragment's after border and the remainder's before
 * border.
 */
using ibex4.collections;
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;

namespace ibex4.formattingobjects.tables;

internal class SolutionHelperAdaptor_FOTable_Fixed_Separate : SolutionHelperAdaptor_FOTable_Fixed
{
	public SolutionHelperAdaptor_FOTable_Fixed_Separate (
		FOTableWithFixedHeaders block) : base(block)
	{
	}

	public override void postSplitProcessing (
		FRenderingContext rc, AreaStack stack,
		FORegion region,
		BlockLevelNode head, bool didSplitLastRow, int current_column_number)
	{
		FOTableWithFixedHeaders head_table = (FOTableWithFixedHeaders) head;

		postSplitProcessing_setHeadersOnRemainderAndHead (rc, stack, head_table);
		postSplitProcessing_removeAfterBorderFromHead (head_table);
		postSplitProcessing_removeBeforeBorderFromRemainder();
	}
}
