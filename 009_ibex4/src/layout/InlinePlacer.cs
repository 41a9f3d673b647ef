/*
 * Lays out inline content with a chosen placer behaviour; PlaceNormally passes all work to
 * positionChildren and returns null instead of a placed node. The two space helpers copy an
 * inline's space-start or space-end length onto a marker node. They also mark the space retained
 * when its conditionality is retain or its precedence is force.
 */
using System;
using ibex4.collections;
using ibex4.formatters;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.properties;
using ibex4.properties.generated;
using ibex4.constants;

namespace ibex4.layout
{		
	/// <summary>
	/// placer to handle the lengthy processes that will calculate the widths of 
	/// all of the inline areas that range from aPageNumberCitation etc to aBlockArea.
	/// </summary>
	internal class InlinePlacer : AbstractInlinePlacer
	{
		public InlinePlacer() : base(Behaviours.inline) {}

		/// <summary>
		/// Lets other placers reuse this logic with their own behaviour.
		/// </summary>
		public InlinePlacer(PlacerBehaviour child) : base(child) {}

		public override FInlineLevelNode PlaceNormally(
			FRenderingContext rc, 
			AreaStack stack,
			Spacing spacing, 
				BlockOrInlineLevelNode prevAreaForSpacing, 
				BlockOrInlineLevelNode node,
				int current_column_number_zerobased)
		{

			positionChildren(rc, stack, spacing, node, current_column_number_zerobased);
			return null;
		}
	
	
		/// <summary>
		/// The raw space is always stored, while the retain flag is only set here and never
		/// cleared, so a marker already retained stays retained.
		/// </summary>
		private void applySpaceStart
		(FInlineLevelNode start_marker,
			int space_start,
			FOInline inline)
		{

			start_marker.inline_raw_space_start = space_start;
			Property spacestartproperty =
				((SpaceStartProperty) (inline.@get(Ids.SPACE_START))).@get(Ids.CONDITIONALITY);
			if ("retain".Equals(spacestartproperty.getSpecifiedWithUnits()))
			{
				start_marker.inline_retain_space_start = true;
			}
			Property spacestartprecedenceproperty =
				((SpaceStartProperty) (inline.@get(Ids.SPACE_START)))
				.@get(Ids.PRECEDENCE);
			if ("force".Equals(spacestartprecedenceproperty.getSpecifiedWithUnits()))
			{
				start_marker.inline_retain_space_start = true;
			}
		}
	
		/// <summary>
		/// Mirrors applySpaceStart for the end edge, reading the SPACE_END property.
		/// </summary>
		private void applySpaceEnd
		(FInlineLevelNode end_marker,
			int space_end,
			FOInline inline)
		{

			end_marker.inline_raw_space_end = space_end;
			Property spaceendproperty =
				((SpaceEndProperty) (inline.@get(Ids.SPACE_END))).@get(Ids.CONDITIONALITY);
			if ("retain".Equals(spaceendproperty.getSpecifiedWithUnits()))
			{
				end_marker.inline_retain_space_end = true;
			}
			Property spaceendprecedenceproperty =
				((SpaceEndProperty) (inline.@get(Ids.SPACE_END)))
				.@get(Ids.PRECEDENCE);
			if ("force".Equals(spaceendprecedenceproperty.getSpecifiedWithUnits()))
			{
				end_marker.inline_retain_space_end = true;
			}
		}
	}
}
