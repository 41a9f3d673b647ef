using ibex4.collections;
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;

namespace ibex4.formattingobjects.tables;

/// <summary>
/// Variable-header, collapsed-border split handling. It reuses the fixed adaptor's static
/// recollapse helper.
/// </summary>
internal class SolutionHelperAdaptor_FOTable_Variable_Collapsed : SolutionHelperAdaptor_FOTable_Variable
{
	public SolutionHelperAdaptor_FOTable_Variable_Collapsed (
		FOTableWithVariableHeaders block) : base(block)
	{
	}

	public override void postSplitProcessing (
		FRenderingContext rc, AreaStack stack,
		FORegion region,
		BlockLevelNode head, bool didSplitLastRow, int current_column_number)
	{
		FOTableWithVariableHeaders head_table =
			(FOTableWithVariableHeaders) head;

		/*
		 * The source table (i.e. the 'this' in this method) and the head_table
		 * should share the same header and footer objects, which are newly cloned
		 * objects for each page. However, the header or footer may neeed to vary
		 * between the two tables, and as such end up referencing different
		 * objects.
		 * As a result, if we keep the parent reference on these objects as the
		 * 'this' object, it can be quite wrong, and this makes life difficult in
		 * PositionHeader or PositionFooter on these header and footer objects.
		 * This is a bit moot for the bit of code immediately after this, but
		 * for consistency's sake it seems like a more sensible solution.
		 */
		FOTableHeader head_header = head_table.getHeader();
		// getHeader on this class sets the parent to the last body's parent. Setting it again here
		// fixes it to the head fragment.
		if (head_header != null)
			head_header.setParent (head_table);

		FOTableFooter head_footer = head_table.getFooter();
		if (head_footer != null)
			head_footer.setParent (head_table);

		// Recollapsing runs after the parents are reassigned, so the resolver sees the head table
		// as the owner.
		SolutionHelperAdaptor_FOTable_Fixed_Collapsed
			.postSplitProcessing_recollapseLastBorder (
				rc, stack, _var_table, head_table);
	}
}
