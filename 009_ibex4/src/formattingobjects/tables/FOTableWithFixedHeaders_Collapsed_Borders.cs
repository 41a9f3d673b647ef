/*
 * Fixed-header table variant for collapsed borders. Before the header or footer is positioned, its
 * borders are collapsed against the table. Partial solutions and splitting are passed to
 * SolutionHelper through a fixed/collapsed adaptor that each call creates anew.
 */
using ibex4.collections;
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.formattingobjects.tables;

/*
 * With border-collapse set to collapse, we don't interfere with child areas as much
 */
internal class FOTableWithFixedHeaders_Collapsed_Borders : FOTableWithFixedHeaders
{
	public FOTableWithFixedHeaders_Collapsed_Borders (
		FRenderingContext rc) : base(rc) { }

	public override void PositionHeader (
		FRenderingContext rc, AreaStack stack,
		int current_column_number_zerobased)
	{
		// The collapse is skipped when no header is set, but position is still called with the
		// null header.
		if (m_header != null)
			collapseHeaderBorders (this, m_header);

		position (rc, stack, m_header, current_column_number_zerobased);
	}

	public override void PositionFooter (
		FRenderingContext rc, AreaStack stack,
		int current_column_number_zerobased)
	{
		if (m_footer != null)
			collapseFooterBorders (this, m_footer);

		position (rc, stack, m_footer, current_column_number_zerobased);
	}

	public override void GetPartialSolutionsImpl (
		FRenderingContext rc, AreaStack stack,
		FSolution sol, GetAreaContext context,
		int current_column_number)
	{
		SolutionHelperAdaptor adaptor =
			new SolutionHelperAdaptor_FOTable_Fixed_Collapsed (this);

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
		// With no rows in any body, null is returned and the helper is never asked to split.
		if (getRowCountInAllBodies() == 0)
			return null;

		SolutionHelper helper = new SolutionHelper();
		SolutionHelperAdaptor adaptor =
			new SolutionHelperAdaptor_FOTable_Fixed_Collapsed (this);

		return helper.splitForVerticalLayout (rc, stack, region, best,
			adaptor, regionUnpositionedBlocks,
			current_column_number);
	}

	public override FOTable createObjectOfSameClass (FRenderingContext rc)
	{
		return new FOTableWithFixedHeaders_Collapsed_Borders (rc);
	}
}
