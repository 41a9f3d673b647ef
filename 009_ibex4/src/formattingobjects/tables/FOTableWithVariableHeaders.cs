/*
 * Base class for tables whose header and footer can change from row to row. Nothing is stored
 * directly: the table asks the last row of the last body for its header and footer, and asks each
 * row for the header or footer that applies to it. A non-zero byte offset acts as the switch that
 * a header or footer exists at all. InitialiseHead carries the offsets and the attribute maps over
 * to another table. Layout stacks the header, the bodies and the footer, but does not reassign
 * cells to columns first.
 */
using ibex4.collections;
using ibex4.layout;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;

namespace ibex4.formattingobjects.tables;

abstract class FOTableWithVariableHeaders : FOTable
{
	/// <summary>
	/// Zero means there is no header, and getHeader then returns null.
	/// </summary>
	private long _header_byte_offset;
	private ExtendedMap<string, string> _header_attributes;
	private long _footer_byte_offset;
	private ExtendedMap<string, string> _footer_attributes;

	public FOTableWithVariableHeaders (FRenderingContext rc) : base(rc) { }

	public override bool getHeadersAndFootersAreDynamic()
	{
		return true;
	}

	/// <summary>
	/// Takes both attribute maps and both offsets from source before the base initialisation runs;
	/// source must be a FOTableWithVariableHeaders, or the cast throws.
	/// </summary>
	public override void InitialiseHead (ObjectWithAttributes source)
	{
		FOTableWithVariableHeaders header_source =
			(FOTableWithVariableHeaders) source;
		_header_attributes = header_source._header_attributes;
		_footer_attributes = header_source._footer_attributes;
		_header_byte_offset = header_source._header_byte_offset;
		_footer_byte_offset = header_source._footer_byte_offset;

		base.InitialiseHead (source);
	}

	/// <summary>
	/// Returns null for an empty table or a zero header offset. Otherwise the header comes from the
	/// last row of the last body and is re-parented to that body's parent.
	/// </summary>
	public override FOTableHeader getHeader()
	{
		if (empty())
			return null;

		if (_header_byte_offset == 0)
			return null;

		FOTableBody body = last();
		if (body == null)
			return null;
		FOTableHeader returned_header = body.getHeaderFromLastRow();

		if (returned_header != null)
			returned_header.setParent (body.getParent());

		return returned_header;
	}

	/// <summary>
	/// Same lookup as getHeader, but the footer is returned without its parent being changed.
	/// </summary>
	public override FOTableFooter getFooter()
	{
		if (empty())
			return null;

		if (_footer_byte_offset == 0)
			return null;

		FOTableBody body = last();
		if (body == null)
			return null;
		else
			return body.getFooterFromLastRow();
	}

	public FOTableWithVariableHeaders setHeaderByteOffset (long off)
	{
		_header_byte_offset = off;
		return this;
	}

	public long getHeaderByteOffset()
	{
		return _header_byte_offset;
	}

	public FOTableWithVariableHeaders setFooterByteOffset (long off)
	{
		_footer_byte_offset = off;
		return this;
	}

	public void setFooterAttributes (
		ExtendedMap<string, string> attrs)
	{
		_footer_attributes = attrs;
	}

	public void setHeaderAttributes (
		ExtendedMap<string, string> attrs)
	{
		_header_attributes = attrs;
	}

	public ExtendedMap<string, string> getFooterAttributes()
	{
		return _footer_attributes;
	}

	public ExtendedMap<string, string> getHeaderAttributes()
	{
		return _header_attributes;
	}

	public long getFooterByteOffset()
	{
		return _footer_byte_offset;
	}

	/// <summary>
	/// Each row reports the header that applies to it, so different rows can use different headers.
	/// </summary>
	protected override FOTableHeader getHeaderWhichAppliesToThisRowImpl (
		FOTableRow row)
	{
		return row.getApplicableHeader();
	}

	protected override FOTableFooter getFooterWhichAppliesToThisRowImpl (
		FOTableRow row)
	{
		return row.getApplicableFooter();
	}

	/// <summary>
	/// Positions a header or footer at the current running offset with no height limit
	/// (int.MaxValue), no overflow discard and fresh Spacing; a null part is ignored.
	/// </summary>
	private void format(FRenderingContext rc, AreaStack stack,
		FOTableHeaderOrFooter part,
		int current_column_number_zerobased)
	{
		if (part != null)
		{
			part.calcTraits();
			LayoutManager.PositionChildBlock (rc, stack, part,
				cumulative_block_progression_dimension,
				current_column_number_zerobased);

			part.positionChildBlocks (
				rc, stack, int.MaxValue, false,
				new Spacing (false),
				current_column_number_zerobased);
		}
	}

	/// <summary>
	/// Border collapse uses whatever header the last row supplies at the time of the call.
	/// </summary>
	public override FOTableHeader getHeaderForBorderCollapse()
	{
		return getHeader();
	}

	public override bool positionChildElementsImpl (
		FRenderingContext rc, AreaStack stack,
		int bpd_limit, bool discardOverflow,
		Spacing spacing,
		int current_column_number_zerobased)
	{
		if (empty())
		{
			return false;
		}

		calculateColumnWidthsIfRequired (rc);

		// From no on start assuming layout of header, rows and footer
		cumulative_block_progression_dimension = 0;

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
			int child_bpd_limit =
				body.getBlockProgressionDimensionLimit();
			bool child_discardOverflow =
				body.getDiscardOverflow (rc);

			// Once a body reports that it does not fit, && skips positionChildBlocks for the
			// remaining bodies, though they are still placed and their heights still accumulate.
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

		resetRowWidths (rc, stack);
		/*
		 * When we reinsert the TableHeader or TableFooter, there will always be
		 * a trailing 'cumulative_space_before' of the size of the border which
		 * was intercepted at the head of the table, which we need to remove
		 * now, so it's easiest just to recalculate
		 */
		recalculateOwnBlockProgressionDimension (rc);

		return children_all_fit; // Do the contents completely fit
	}
}
