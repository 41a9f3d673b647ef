using ibex4.collections;
using ibex4.layout;
using ibex4.renderer;
using ibex4.utils.borderresolvers;

namespace ibex4.formattingobjects.tables;

/*
 * This class, and its subclasses, are about determining whether a fragment can
 * contain a complete header, and should we add one, and about splitting.
 */
abstract class SolutionHelperAdaptor_FOTable_Fixed : SolutionHelperAdaptor_FOTable
{
	/// <summary>
	/// Same object as the base adaptor's block, kept with its fixed-header type so header and
	/// footer accessors can be reached without casting.
	/// </summary>
	protected FOTableWithFixedHeaders _fixed_table;

	public SolutionHelperAdaptor_FOTable_Fixed (
		FOTableWithFixedHeaders block) : base(block)
	{
		_fixed_table = block;
	}

	/// <summary>
	/// Fixed tables have one header and one footer for the whole table, so the split helper never
	/// has to choose a header per row.
	/// </summary>
	public override bool getHeadersAreFixed()
	{
		return true;
	}

	/// <summary>
	/// Fixed tables go through the split code only when the layout actually needs a split; the
	/// variable-header adaptor always does.
	/// </summary>
	public override bool getAlwaysUseSplitCode()
	{
		return false;
	}

	/// <summary>
	/// Applies the omit-header-on-break and omit-footer-on-break rules after a split. Returns early
	/// when the table has neither a header nor a footer.
	/// </summary>
	protected void postSplitProcessing_setHeadersOnRemainderAndHead (
		FRenderingContext rc, AreaStack stack,
		FOTable head_table)
	{
		FOTableWithFixedHeaders head = (FOTableWithFixedHeaders) head_table;
		// Both are read from the remainder table, which the head shares before any of them is
		// cleared.
		FOTableHeader head_header = _fixed_table.getHeader();
		FOTableFooter head_footer = _fixed_table.getFooter();

		if (head_header == null && head_footer == null)
			return;

		if (head_header != null)
		{
			// This is only needed in the specific case in which the original
			// table has a fixed header with -omit-header-on-break=true.
			// For example, a footnote table which didn't fit the original
			// fragment will use the same header objecct on the next fragment,
			// even though omit-header-on-break might be set.
			// It was easier to remove a clone then to make sure the same
			// standard object was never used twice.
			if (_fixed_table.getOmitHeaderOnBreak())
				_fixed_table.setHeader (null);
		}

		if (head_footer != null)
		{
			// A footer omitted on break is removed from the head fragment, which is the fragment
			// ending at the break.
			if (_fixed_table.getOmitFooterOnBreak())
				head.setFooter (null);
		}
	}
}
