using ibex4.collections;
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.formattingobjects.tables;

/*
 * With border-collapse set to collapse, we don't interfere with child areas as
 * much. A major difference with the fixed header version is that here we don't
 * collapse the header borders before we render, since the header row may have
 * border-after set; we have to wait until we try to layout the rows before
 * we know the header to use.
 */
internal class FOTableWithVariableHeaders_Collapsed_Borders :
	FOTableWithVariableHeaders
{
	public FOTableWithVariableHeaders_Collapsed_Borders (
		FRenderingContext rc) : base(rc)
	{
	}

	/// <summary>
	/// Only the footer is collapsed before positioning. The header is left as is, because its
	/// border-after depends on the rows.
	/// </summary>
	public override void PositionFooter (
		FRenderingContext rc, AreaStack stack,
		int current_column_number_zerobased)
	{
		FOTableFooter footer = getFooter();
		// Collapsing changes the footer's border widths, so it has to come before position.
		if (footer != null)
			collapseFooterBorders (this, footer);

		position (rc, stack, footer, current_column_number_zerobased);
	}

	public override void PositionHeader (
		FRenderingContext rc, AreaStack stack,
		int current_column_number_zerobased)
	{
		// No collapse here, unlike the fixed collapsed table. See the class comment.
		position (rc, stack, getHeader(),
			current_column_number_zerobased);
	}

	public override void GetPartialSolutionsImpl (
		FRenderingContext rc, AreaStack stack,
		FSolution sol, GetAreaContext context,
		int current_column_number)
	{
		SolutionHelperAdaptor adaptor =
			new SolutionHelperAdaptor_FOTable_Variable_Collapsed (this);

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
		// Null means nothing was split, because there are no rows.
		if (getRowCountInAllBodies() == 0)
			return null;

		SolutionHelper helper = new SolutionHelper();
		SolutionHelperAdaptor adaptor =
			new SolutionHelperAdaptor_FOTable_Variable_Collapsed (this);

		return helper.splitForVerticalLayout (rc, stack, region, best,
			adaptor, regionUnpositionedBlocks,
			current_column_number);
	}

	/*
	 * getFooterForBorderCollapse
	 * Only a footer that exists and is not empty takes part in the
	 * border collapse.
	 */
	public override FOTableFooter getFooterForBorderCollapse()
	{
		FOTableFooter footer = getFooter();
		if (footer != null && !footer.empty())
			return footer;

		return null;
	}

	/// <summary>
	/// Split head fragments must keep variable headers with collapsed borders, so they use this
	/// class.
	/// </summary>
	public override FOTable createObjectOfSameClass (FRenderingContext rc)
	{
		return new FOTableWithVariableHeaders_Collapsed_Borders (rc);
	}
}
