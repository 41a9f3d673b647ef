/*
 * Fixed-header table variant for separate borders, where the header and footer are positioned as
 * they are, with no border collapsing. Partial solutions and splits go through SolutionHelper with
 * a fixed/separate adaptor. After a split, that adaptor strips the after border from the head
 * fragment and the before border from the remainder.
 */
using ibex4.collections;
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.formattingobjects.tables;

internal class FOTableWithFixedHeaders_Separate_Borders : FOTableWithFixedHeaders
{
	public FOTableWithFixedHeaders_Separate_Borders (
		FRenderingContext rc) : base(rc) { }
	public override void PositionHeader (
		FRenderingContext rc, AreaStack stack,
		int current_column_number_zerobased)
	{
		position (rc, stack, m_header, current_column_number_zerobased);
	}

	public override void PositionFooter (
		FRenderingContext rc, AreaStack stack,
		int current_column_number_zerobased)
	{
		position (rc, stack, m_footer,
			current_column_number_zerobased);
	}

	public override void GetPartialSolutionsImpl (
		FRenderingContext rc, AreaStack stack,
		FSolution sol, GetAreaContext context,
		int current_column_number)
	{
		SolutionHelperAdaptor adaptor =
			new SolutionHelperAdaptor_FOTable_Fixed_Separate (this);

		SolutionHelper helper = new SolutionHelper();
		helper.CreatePartialSolutionsForVerticalLayout (
			rc, stack, sol, context, adaptor,
			current_column_number);
	}

	public override BlockLevelNode splitImpl (
		FRenderingContext rc, AreaStack stack,
		FORegion region,
		FSolution best, ExtendedList<object> regionUnpositionedBlocks,
		int current_column_number)
	{
		// With no rows in any body there is nothing to divide, so null is returned and the helper
		// is not invoked.
		if (getRowCountInAllBodies() == 0)
			return null;

		SolutionHelper helper = new SolutionHelper();
		SolutionHelperAdaptor adaptor =
			new SolutionHelperAdaptor_FOTable_Fixed_Separate (this);

		return helper.splitForVerticalLayout (rc, stack, region,
			best, adaptor, regionUnpositionedBlocks,
			current_column_number);
	}

	/// <summary>
	/// Returns a new instance of this exact variant, so code holding any FOTable can produce one of
	/// the same header and border kind.
	/// </summary>
	public override FOTable createObjectOfSameClass (FRenderingContext rc)
	{
		return new FOTableWithFixedHeaders_Separate_Borders (rc);
	}
}
