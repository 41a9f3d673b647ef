/*
 * Places an inline float anchor in the active line together with its side float, choosing the
 * order and the line change from the space left. The float width comes from WidthHelper, and the
 * float is positioned by the rendering context's FloatHelper. The anchor's placed flag is cleared
 * on entry and set by placeAnchor, which every branch calls.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.logical;
using ibex4.properties.generated;
using ibex4.renderer;

namespace ibex4.layout
{
	internal class InlineFloatAnchorPlacer : AbstractInlinePlacer
	{
		public InlineFloatAnchorPlacer() : base(Behaviours.floatanchor) { }

		private void placeFloat(
			FRenderingContext rc,
			AreaStack stack,
			ObjectWithAttributes ref_area,
			FOBlock block,
			FOFloatBase flot,
			int inferred_float_width,
			int current_column_number_zerobased)
		{
			rc.getFloatHelper().placeFloat(rc, stack, ref_area, block, flot, inferred_float_width, current_column_number_zerobased);
		}

		public override FInlineLevelNode PlaceNormally(
			FRenderingContext rc,
			AreaStack stack,
			Spacing spacing,
			BlockOrInlineLevelNode prevAreaForSpacing,
			BlockOrInlineLevelNode node,
			int current_column_number_zerobased)
		{
			FOFloatAnchor_InlineLevel anchor = (FOFloatAnchor_InlineLevel)node;
			FOBlock block = stack.getBlockNotWrapper();
			ObjectWithAttributes ref_area = stack.getReferenceArea();
			FFOLine line = block.getActiveLine();
			FInlineLevelNode placed = null;

			FOFloatBase flot = anchor.getFloat();
			bool is_right = flot.getIsEffectivelyRight(rc);
			bool is_left = flot.getIsEffectivelyLeft(rc);
			int inferred_width = WidthHelper.inferFloatWidth(rc, ref_area, flot);

			anchor.setIsPlaced(false);

			if (line == null)
			{
				// Without an active line, a float that is neither effectively left nor right is
				// not positioned here, though the anchor is still placed.
				if (is_left || is_right)
				{
					placeFloat(rc, stack, ref_area, block, flot, inferred_width, current_column_number_zerobased);
				}
				placed = placeAnchor(rc, stack, spacing, block, anchor, current_column_number_zerobased);
			}
			else
			{
				int words_width = line.GetSumOfWords();
				// The float fits when the line's content width minus its words and the float width
				// is not negative, e.g. 400 - 250 - 120 = 30.
				if (line.content_ipd - words_width - inferred_width >= 0)
				{
					// the float fits beside the words already on the line
					if (is_left && line.start_encroachment > 0)
					{
						// When that side already has encroachment, the anchor goes in first, and a
						// left float adds its width to the encroachment without recalculating the
						// line width.
						placed = placeAnchor(rc, stack, spacing, block, anchor, current_column_number_zerobased);
						placeFloat(rc, stack, ref_area, block, flot, inferred_width, current_column_number_zerobased);
						line.start_encroachment += flot.allocation_ipd;
					}
					else if (is_right && line.end_encroachment > 0)
					{
						placed = placeAnchor(rc, stack, spacing, block, anchor, current_column_number_zerobased);
						placeFloat(rc, stack, ref_area, block, flot, inferred_width, current_column_number_zerobased);
					}
					else
					{
						// Otherwise the float goes in first and its inferred width replaces that
						// side's encroachment, narrowing the line before the anchor is placed.
						placeFloat(rc, stack, ref_area, block, flot, inferred_width, current_column_number_zerobased);
						if (is_left)
						{
							line.start_encroachment = inferred_width;
							line.RecalcContentIPD();
						}
						else if (is_right)
						{
							line.end_encroachment = inferred_width;
							line.RecalcContentIPD();
						}
						placed = placeAnchor(rc, stack, spacing, block, anchor, current_column_number_zerobased);
					}
				}
				else
				{
					// no room on this line, so the float goes below it
					placed = placeAnchor(rc, stack, spacing, block, anchor, current_column_number_zerobased);
					placeFloat(rc, stack, ref_area, block, flot, inferred_width, current_column_number_zerobased);

					// The float is pushed below the line when its top is above the line top plus
					// the optimum line height, e.g. top 300 and height 20 give 320, so a float at
					// 310 moves by 10.
					int line_height = ((LineHeightProperty)line.@get(Ids.LINE_HEIGHT)).@get(Ids.OPTIMUM).getMps(line);
					int line_bottom = line.getCumulativeOffsetFromReferenceAreaV(null) + line_height;
					int flot_top = flot.getCumulativeOffsetFromReferenceAreaV(null);
					if (flot_top < line_bottom)
					{
						flot.offsetObject(0, line_bottom - flot_top);
					}
				}
			}
			return placed;
		}

		/// <summary>
		/// Places the anchor as a single word in block, marks it placed and returns whatever
		/// PlaceOneWord returned.
		/// </summary>
		private FInlineLevelNode placeAnchor(
			FRenderingContext rc,
			AreaStack stack,
			Spacing spacing,
			FOBlock block,
			FOFloatAnchor_InlineLevel anchor,
			int current_column_number_zerobased)
		{
			FInlineLevelNode placed = PlaceOneWord(rc, stack, block, anchor, current_column_number_zerobased);
			anchor.setIsPlaced(true);
			return placed;
		}
	}
}
