using System;
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.renderer;
using ibex4.visitors;
using ibex4.properties;
using ibex4.properties.generated;
using ibex4.constants;

namespace ibex4.layout
{ 

	/// <summary>
	/// Sizes an inline container, places it as a single word in the line, and then lays out its
	/// block content inside it.
	/// </summary>
	internal class InlineContainerPlacer : AbstractInlinePlacer
	{
		public InlineContainerPlacer() : base(Behaviours.inline_container) { }

		public override FInlineLevelNode PlaceNormally(
			FRenderingContext rc,
			AreaStack stack,
			Spacing spacing,
			BlockOrInlineLevelNode prevAreaForSpacing,
			BlockOrInlineLevelNode node,
			int CurrentColumnNumberZeroBased)
		{

			positionChildren(rc, stack, spacing, node, CurrentColumnNumberZeroBased);
			return null;
		}

		public override void positionChildren(FRenderingContext rc, AreaStack stack,
				 Spacing spacing,
				BlockOrInlineLevelNode node,
				int current_column_number_zerobased)
		{
			FOInlineContainer container = (FOInlineContainer)node;

			int preferredContentIpd = 0;

			// Only a positive explicit content width is used; zero or negative means the width is
			// derived from the content.
			if (container.GetHasPropertyNotInherited(Ids.CONTENT_WIDTH))
			{
				int i = container.getOpt(Ids.CONTENT_WIDTH);
				if (i > 0)
				{
					preferredContentIpd = i;
				}
			}

			// get the block-level aspect of the container.
			bool chopOffPrecedingSpace = false;
			int maximumLength = Int32.MaxValue;

			FOBlock block = container.getBlockLevelAspect();

			// need to calc the width of the container, based on the length of its
			// contents from the auto data..
			if (block != null && preferredContentIpd == 0 && container.getParent() != null)
			{
				int max = container.getParent().content_ipd;

				stack.push(block);
				block.clearFormattedElements();
				block.cumulative_block_progression_dimension = 0;
				ChildPlacer.placeChildren(rc,
					stack,
					maximumLength,
					chopOffPrecedingSpace,
					spacing,
					block,
					block,
					current_column_number_zerobased);
				stack.pop();

				int natural_length = block.getCalculateAutoData(rc, 0).all_words_mps;

				FindSpecifiedWidthVisitor visitor = new FindSpecifiedWidthVisitor(rc);
				container.accept(visitor);
				int min_container_width = visitor.getMinWidth();
				if (natural_length < min_container_width)
				{
					preferredContentIpd = min_container_width;
				}
				else if (natural_length < max)
				{
					// Content shorter than the parent gets 30% slack, so 200 becomes 260; this can
					// exceed the parent width.
					preferredContentIpd = (int)(natural_length * 1.3);
				}
				else
				{
					preferredContentIpd = max;
				}
			}

			// set the content ipd to the natural length of the contents.
			container.content_ipd = preferredContentIpd;
			// The allocation width is the content width plus the border and padding of both the
			// container and its block aspect.
			container.allocation_ipd = container.content_ipd;
			// plus border and padding
			container.allocation_ipd += container.getBorderAndPaddingInline();

			if (block != null)
			{
				block.calcTraits().calcBackgroundTraits();
				// plus border and padding 
				container.allocation_ipd += block.getBorderAndPaddingInline();
			}

			// place the container word.
			// for the case where the containing block is an inlinewrappingblock.
			FOBlock wb = stack.getBlockNotWrapper();

			// The container is placed in the nearest non-wrapper block, which covers containers
			// inside inline wrapping blocks.
			PlaceOneWord(rc,
				stack,
				wb,
				container,
				current_column_number_zerobased);

			if (block == null)
			{
				return;
			}

			// carry across the colors and other traits..
			block.setAreaFieldsAndColorsFrom(container, true, false);

			// lay out the child blocks.
			block.content_offset_top_edge = block.getBorderAndPaddingBefore();
			block.content_offset_left_edge = block.getBorderAndPaddingStart();

			stack.push(block);
			block.clearFormattedElements();
			block.cumulative_block_progression_dimension = 0;
			ChildPlacer.placeChildren(rc,
				stack, maximumLength, chopOffPrecedingSpace, spacing, block, block, current_column_number_zerobased);
			stack.pop();
		}
	}
}
