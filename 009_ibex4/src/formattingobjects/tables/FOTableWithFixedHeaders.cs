/*
 * Lays out a table whose header and footer are single objects stored on the table and shared by
 * every row. Layout first binds each row's cells to columns and sizes the columns. It then stacks
 * the optional header, each body in turn and the optional footer, growing the running block offset
 * by each body's allocated height. Subclasses decide how the header and footer are positioned.
 */
using ibex4.collections;
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;

namespace ibex4.formattingobjects.tables;

abstract class FOTableWithFixedHeaders : FOTable
{
	protected FOTableFooter m_footer;
	protected FOTableHeader m_header;

	public FOTableWithFixedHeaders (FRenderingContext rc) : base(rc) { }

	/// <summary>
	/// Every row gets the same table-level header, whichever row asks; the footer lookup below
	/// works the same way.
	/// </summary>
	protected override FOTableHeader getHeaderWhichAppliesToThisRowImpl (
		FOTableRow row)
	{
		return getHeader();
	}

	protected override FOTableFooter getFooterWhichAppliesToThisRowImpl (
		FOTableRow row)
	{
		return getFooter();
	}

	/// <summary>
	/// Returns this so the call can be chained; passing null clears the header.
	/// </summary>
	public FOTableWithFixedHeaders setHeader (FOTableHeader header)
	{
		m_header = header;
		return this;
	}

	public void setFooter (FOTableFooter footer)
	{
		m_footer = footer;
	}

	public override FOTableHeader getHeaderForBorderCollapse()
	{
		return m_header;
	}

	public override FOTableFooter getFooterForBorderCollapse()
	{
		return m_footer;
	}

	public override FOTableHeader getHeader()
	{
		return m_header;
	}

	public override FOTableFooter getFooter()
	{
		return m_footer;
	}

	public override bool positionChildElementsImpl (
		FRenderingContext rc, AreaStack stack,
		int bpd_limit, bool discardOverflow,
		Spacing spacing,
		int current_column_number_zerobased)
	{
	// An empty table lays out nothing and reports that its content did not fit.
	if (empty())
	{
		return false;
	}

	// All columns are assigned to the correct cells; this is because the
	// layout manager will have managed borders, and we have to post-process
	// now to see if pre-col and post-col exist and offset things

	foreach (FOTableBody body in m_bodies)
	{
		foreach (FOTableRow row in body)
		{
			row.assignCellsToColumns (this);
		}
	}

	calculateColumnWidthsIfRequired (rc);

	// From no on start assuming layout of header, rows and footer
	cumulative_block_progression_dimension = 0;

	// The running offset is reset to zero just before this, so a header that applies to this
	// fragment sits at the top and the bodies follow beneath it.
	if (getDoesHeaderApplyToThisFragment ())
	{
		PositionHeader (rc, stack, current_column_number_zerobased);
		WarnOnHeaderTooBig();
	}

	bool children_all_fit = true;

	foreach (FOTableBody body in m_bodies)
	{
		body.calcTraits();

		LayoutManager.PositionChildBlock (
			rc, stack,
			body,
			cumulative_block_progression_dimension,
			current_column_number_zerobased);

		Spacing child_spacing = spacing.spawnChild (body);
		int child_bpd_limit = body.getBlockProgressionDimensionLimit();
		bool child_discardOverflow = body.getDiscardOverflow (rc);

		// The && short-circuits: after one body fails to fit, positionChildBlocks is not called
		// for later bodies, although they are still placed and their heights are still added.
		children_all_fit =
		   children_all_fit && body.positionChildBlocks (
		      rc, stack,
		      child_bpd_limit,
		      child_discardOverflow,
		      child_spacing,
		      current_column_number_zerobased);

		spacing.absorbSpaceAfterFromLastChild (
			rc, child_spacing,
			body);

		cumulative_block_progression_dimension +=
			body.allocation_block_progression_dimension;
	}

	if (getDoesFooterApplyToThisFragment ())
	{
		PositionFooter (rc, stack, current_column_number_zerobased);
		WarnOnFooterTooBig();
	}

	if (children_all_fit)
		recalculateOwnBlockProgressionDimension (rc);

	resetRowWidths (rc, stack);

	recalculateOwnBlockProgressionDimension (rc);

	return children_all_fit; // Whether content completely fits
}

}
