/*
 * After a variable-header table with separate borders is split, only borders change here: the head
 * loses its after border and the remainder loses its before border.
 */
using ibex4.collections;
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;

namespace ibex4.formattingobjects.tables;

internal class SolutionHelperAdaptor_FOTable_Variable_Separate : SolutionHelperAdaptor_FOTable_Variable
{
	public SolutionHelperAdaptor_FOTable_Variable_Separate (
		FOTableWithVariableHeaders block) : base(block)
	{
	}

	public override void postSplitProcessing (
		FRenderingContext rc, AreaStack stack,
		FORegion region,
		BlockLevelNode head, bool didSplitLastRow, int current_column_number)
	{
		FOTable head_table = (FOTable) head;

		postSplitProcessing_removeAfterBorderFromHead (head_table);
		postSplitProcessing_removeBeforeBorderFromRemainder();
	}
}
