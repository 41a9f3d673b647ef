/*
 * Sealed variable-header table for separate borders. The header and footer are looked up afresh
 * through getHeader and getFooter each time they are positioned, with no border collapsing.
 * Splitting and partial solutions go through SolutionHelper with a variable/separate adaptor.
 * After a split, that adaptor removes the after border from the head fragment and the before
 * border from the remainder.
 */
using ibex4.collections;
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.formattingobjects.tables;

internal sealed class FOTableWithVariableHeaders_Separate_Borders :
	FOTableWithVariableHeaders
{
	public FOTableWithVariableHeaders_Separate_Borders (
		FRenderingContext rc) : base(rc)
	{
	}

	public override void PositionFooter (
		FRenderingContext rc, AreaStack stack,
		int current_column_number_zerobased)
	{
		// getFooter returns null for an empty table or a zero footer offset, and position receives
		// that null unchanged.
		position (rc, stack, getFooter(),
			current_column_number_zerobased);
	}

	public override void PositionHeader (
		FRenderingContext rc, AreaStack stack,
		int current_column_number_zerobased)
	{
		position (rc, stack, getHeader(),
			current_column_number_zerobased);
	}

	public override void GetPartialSolutionsImpl (
		FRenderingContext rc, AreaStack stack,
		FSolution sol, GetAreaContext context,
		int current_column_number)
	{
		SolutionHelperAdaptor adaptor =
			new SolutionHelperAdaptor_FOTable_Variable_Separate (this);

		SolutionHelper helper = new SolutionHelper();
		helper.CreatePartialSolutionsForVerticalLayout (
			rc, stack, sol, context, adaptor,
			current_column_number);
	}

	public override BlockLevelNode splitImpl (
		FRenderingContext rc, AreaStack stack,
		FORegion region,
		FSolution best,
		ExtendedList<object> regionUnpositionedBlocks,
		int current_column_number)
	{
		// No rows means nothing to split, so null is returned.
		if (getRowCountInAllBodies() == 0)
			return null;

		SolutionHelper helper = new SolutionHelper();
		SolutionHelperAdaptor adaptor =
			new SolutionHelperAdaptor_FOTable_Variable_Separate (this);

		return helper.splitForVerticalLayout (rc, stack, region, best,
			adaptor, regionUnpositionedBlocks,
			current_column_number);
	}

	public override FOTable createObjectOfSameClass (FRenderingContext rc)
	{
		return new FOTableWithVariableHeaders_Separate_Borders (rc);
	}
}
