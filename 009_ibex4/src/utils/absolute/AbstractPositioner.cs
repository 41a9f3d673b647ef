using ibex4.collections;
using ibex4.constants;
using ibex4.logical;
using ibex4.properties;
using ibex4.renderer;
using ibex4.utils.helpers;

namespace ibex4.utils.absolute
{
	/// <summary>
	/// Places a block-container with absolute-position="absolute" or "fixed" from its top, left,
	/// bottom and right properties (XSL 1.1, 7.6): absolute against the content rectangle of its
	/// containing reference area, fixed against the page.
	/// </summary>
	internal abstract class AbstractPositioner
	{
		/// <summary>
		/// Places the block within its containing reference area (or, with relative_to_page, within
		/// its page). Without use_position_properties the block keeps the place the flow gave it.
		/// </summary>
		public static void positionAbsolute(AreaStack stack, ObjectWithAttributes block, bool relative_to_page, bool use_position_properties)
		{
			if (block == null || !use_position_properties)
			{
				return;
			}
			ObjectWithAttributes container = relative_to_page ? (ObjectWithAttributes)block.getContainingPage() : block.getContainingReferenceArea();
			if (container == null && stack != null)
			{
				container = stack.getReferenceArea();
			}
			place(block, container);
		}

		public static void positionFixed(FRenderingContext rc, AreaStack stack, ObjectWithAttributes block)
		{
			positionAbsolute(stack, block, true, true);
		}

		private static void place(ObjectWithAttributes block, ObjectWithAttributes container)
		{
			// the offsets of the block's parent from the container, which the block's own offsets
			// are measured from
			int parent_h = 0;
			int parent_v = 0;
			for (ObjectWithAttributes a = block.getParent(); a != null && a != container; a = a.getParent())
			{
				parent_h += a.allocation_offset_left_edge + a.content_offset_left_edge;
				parent_v += a.allocation_offset_top_edge + a.content_offset_top_edge;
			}
			int width = container == null ? 0 : container.content_ipd;
			int height = container == null ? 0 : container.content_block_progression_dimension;

			Property left = block.get(Ids.LEFT);
			Property right = block.get(Ids.RIGHT);
			Property top = block.get(Ids.TOP);
			Property bottom = block.get(Ids.BOTTOM);

			if (isSet(block, left))
			{
				block.allocation_offset_left_edge = left.getMps(block) - parent_h;
			}
			else if (isSet(block, right))
			{
				block.allocation_offset_left_edge = width - right.getMps(block) - block.allocation_ipd - parent_h;
			}
			if (isSet(block, top))
			{
				block.allocation_offset_top_edge = top.getMps(block) - parent_v;
			}
			else if (isSet(block, bottom))
			{
				block.allocation_offset_top_edge = height - bottom.getMps(block) - block.allocation_block_progression_dimension - parent_v;
			}
		}

		private static bool isSet(ObjectWithAttributes block, Property p)
		{
			return p != null && !p.getIsAuto(block) && !StringHelper.empty(p.getSpecifiedWithUnits());
		}
	}
}
