/*
 * Infers a side float's width from its natural content width, bounded by a specified minimum and
 * by settings percentages of the reference area's content width.
 */
using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils.columnwidthcalcs;

namespace ibex4.layout
{
	internal abstract class WidthHelper
	{
		public static int inferFloatWidth(FRenderingContext rc, ObjectWithAttributes containing_ref_area, BlockOrInlineLevelNode flot)
		{
			if (flot == null)
			{
				return 0;
			}

			// Both limits scale the content width, e.g. a setting of 30 on a 500 wide area gives
			// 150.
			int default_width = (int)(rc.Settings.SideFloatDefaultWidthPercentage / 100f * containing_ref_area.content_ipd);
			int max_width = (int)(rc.Settings.SideFloatMaxWidthPercentage / 100f * containing_ref_area.content_ipd);

			AutoData auto_data = flot.getCalculateAutoData(rc, 0);
			int width = auto_data.all_words_mps;
			// A specified minimum wins even over the maximum, and the default applies only when
			// the result is still zero.
			if (width < auto_data.minimum_width_specified)
			{
				width = auto_data.minimum_width_specified;
			}
			else if (width > max_width)
			{
				width = max_width;
			}

			// nothing measurable, so fall back to the default width
			if (width == 0)
			{
				width = default_width;
			}
			return width;
		}
	}
}
