using ibex4.collections;
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils.borderresolvers;

namespace ibex4.formattingobjects.tables;

/// <summary>
/// Post-split handling for fixed-header tables with collapsed borders. It is shared as a static
/// helper with the variable-header collapsed adaptor.
/// </summary>
internal class SolutionHelperAdaptor_FOTable_Fixed_Collapsed : SolutionHelperAdaptor_FOTable_Fixed
{
	public SolutionHelperAdaptor_FOTable_Fixed_Collapsed (
		FOTableWithFixedHeaders block) : base(block)
	{
	}

	/*
	 * postSplitProcessing_recollapseLastBorder
	 * In collapsed-border tables, the last border state on a (non-last) fragment
	 * depends on the first border state of the next fragment; the row which is
	 * split over two or more fragments gets the border state of the first row
	 * of the next fragment. Take particular care with footers at the end.
	 *
	 * It turns out that we can't correctly do this calculation during regular
	 * layout: the head fragment has to precede the remainder fragment, because
	 * the space it requires has to be determined before the page can be laid
	 * out, and the remainder fragment's header cannot be correctly determined
	 * until after the page layout has been completely done. Working ahead like
	 * this is really something that should be tackled on a per-page basis
	 * rather than on a per-block basis.
	 *
	 * To re-state: each fragment will be layed out more than once, on one or
	 * more pages, during which
	 * (a) the pages are just being assembled to see if the overall fragment plus
	 * the fragment before or after will fit. This method is called from
	 * this callback, with null rc and stack.
	 * (b) each fragment is actually being laid out on a page. This method is 
	 * called from this callback.
	 */
	public static void postSplitProcessing_recollapseLastBorder (
		FRenderingContext rc, AreaStack stack,
		FOTable table,
		FOTable head)
	{
		// Defensive code here. In certain circumstances the back end might
		// set both the remainder (i.e. 'this') and the head to null.
		if (head == null || stack == null)
			return;

		FOTable head_table = head;
		// An empty head has no last row whose border could be recollapsed.
		if (head_table.empty())
			return;

		FOTableRow last_row = null;
		FOTableBody last_body = null;

		FOTableFooter last_footer = head_table.getFooter();

		// A footer, if there is one, ends the head fragment, so its last row owns the trailing
		// border. Otherwise the last body's last row does.
		if (last_footer == null)
			last_body = head.last();
		else
			last_body = last_footer;

		// With no rows there is nothing to resolve. Returning here also keeps getLastRow from
		// being used on an empty body.
		if (last_body.empty())
			return;

		last_row = last_body.getLastRow();
		FOTableFooter footer_for_resolver = null;
		// The after border is re-resolved only against a footer. Without one, the row's own border
		// stays as it is and only the sizes below are recalculated.
		if (last_footer != null)
		{
			footer_for_resolver = last_footer;

			bool retain_after_border = head_table.GetRetainAfterBorderOnSplit();
			bool is_rtl = head_table.getRTL();

			// Resolvers exist per writing direction. Both take the same arguments so the two
			// branches stay symmetric.
			if (is_rtl)
			{
				CollapsedBorderResolverRTL resolver = new CollapsedBorderResolverRTL (
					rc,
					head_table.getParent(), head_table, last_body);

				resolver.resolveAfterBorderOnly (
					last_row, footer_for_resolver,
					retain_after_border, is_rtl);
			}
			else
			{
				CollapsedBorderResolverLTR resolver = new CollapsedBorderResolverLTR (
					rc,
					head_table.getParent(), head_table, last_body);

				resolver.resolveAfterBorderOnly (
					last_row, footer_for_resolver,
					retain_after_border, is_rtl);
			}
		}

		// Recalculate from the inside out, row then body then table. Each level's size depends on
		// the one below it, and a changed border width alters all three.
		last_row.recalculateOwnBlockProgressionDimension (rc);
		last_body.recalculateOwnBlockProgressionDimension (rc);
		head_table.recalculateOwnBlockProgressionDimension (rc);
	}

	public override void postSplitProcessing (
		FRenderingContext rc, AreaStack stack,
		FORegion region,
		BlockLevelNode head, bool didSplitLastRow, int current_column_number)
	{
		FOTableWithFixedHeaders head_table = (FOTableWithFixedHeaders) head;

		postSplitProcessing_setHeadersOnRemainderAndHead (rc, stack, head_table);
		// Header rules go before recollapsing, because a header or footer removed for the break
		// changes which border is last.
		postSplitProcessing_recollapseLastBorder (rc, stack, _fixed_table,
			head_table);
	}
}
