/*
 * Writes a normal flow reference area by pushing its allocation and content transforms, writing
 * its children and then the floats that descend from it through WriterFactory, and drawing change
 * bars when the rendering context says the document uses them. Change bars are collected by a
 * visitor walking the area. Each bar gets its dimensions updated against the area, and each one
 * that should be rendered is sized, coloured and placed from its own properties, then painted as a
 * background. The two pops at the end undo the two pushes, so the transformation stack leaves as
 * it entered.
 */
using System;
using ibex4.interfaces;
using ibex4.destinations.pdf.primitives;

using ibex4.constants;
using ibex4.collections;
using ibex4.renderer;
using ibex4.utils;
using ibex4.regions;
using ibex4.visitors;
using ibex4.color;
using ibex4.formattingobjects;
using ibex4.logical;

namespace ibex4.destinations.pdf.writers {
/// <summary>This class implements PDF writing for FO Normal Flow Reference Areas.
/// It simply translates coordinates appropriately and relies upon WriterFactory
/// to write child objects.
/// </summary>
internal class NormalFlowReferenceAreaWriter : IDCollector, IPDFWriter {
	private const int WritingModeProperty = 217;
	private const int ChangeBarColorProperty = 322;
	private const int ChangeBarOffsetProperty = 323;
	private const int ChangeBarPlacementProperty = 324;
	private const int ChangeBarStyleProperty = 325;
	private const int ChangeBarWidthProperty = 326;

	public void Write(WriterAdapter adapter, AreaStack stack, 
		TransformationStack tstack, object obj, bool add_objects,
		EPassType pass_type) {
		var NFRA = (NormalFlowReferenceArea) obj;
		// Allocation goes first so that the content transform is built on top of it.
		tstack.push(TransformationHelper.makeAllocationTransform(tstack, NFRA));
		tstack.push(TransformationHelper.makeContentTransform(tstack, NFRA));
		WriterFactory.WriteEnumerable(adapter, stack, 
			tstack, NFRA, add_objects, pass_type);
		// Floats are written after the flow's own children and inside the same content transform.
		WriterFactory.WriteEnumerable(adapter, stack, tstack, 
			NFRA.getFloatsDescendantFromThisRefArea(), add_objects, pass_type);
		var rc = adapter.getRC();
		if (rc!=null&&rc.getChangeBarsUsedInThisDocument()) {
			renderChangeBars(adapter, stack, tstack, NFRA, add_objects);
		}
		// Both pops must stay after the change bars, which are placed relative to this area's
		// content transform.
		tstack.pop();
		tstack.pop();
	}

	private void renderChangeBars(WriterAdapter adapter, 
		AreaStack stack, TransformationStack tstack, 
		NormalFlowReferenceArea nfra, bool add_objects) {
		var fRenderingContext = adapter.getRC();
		if (fRenderingContext==null) { return; }
		// The block lists are cleared both before and after the visit, so no bar from another area
		// is left behind.
		fRenderingContext.clearChangeBarBlockLists();
		var bars = new ExtendedList<object>(); 
		var bar_finding_visitor = new SetBlocksForChangeBarVisitor( fRenderingContext, bars);
		nfra.accept(bar_finding_visitor);
		
		if (!bars.empty()) {
			foreach (ChangeBar bar in bars) {
				bar.updateDimensions(nfra);
			}
			// Every bar's dimensions are updated before any is drawn.
			foreach (ChangeBar bar in bars) {
				if (bar.getShouldBeRendered()) {
					renderChangeBar(adapter, stack,  tstack, nfra, bar, add_objects);
				}
			}
		}
		fRenderingContext.clearChangeBarBlockLists();
	}

	private void renderChangeBar(WriterAdapter adapter, 
		AreaStack stack, 
		TransformationStack tstack, 
		NormalFlowReferenceArea nfra, ChangeBar bar, 
		bool add_objects) {
		
		int barBarWidth = bar.get(ChangeBarWidthProperty).getMps(bar);
		// A zero width means there is nothing to draw, so no transform is pushed.
		if (barBarWidth == 0) { return; }
		string barColorString = bar.get(ChangeBarColorProperty).getSpecifiedWithUnits();
		bar.background_color = ColorFactory.make(barColorString);
		int barOffset = bar.get(ChangeBarOffsetProperty).getMps(bar);
		bar.allocation_ipd = bar.content_ipd = barBarWidth;
		string barPlacementString = bar.get(ChangeBarPlacementProperty).getSpecifiedWithUnits();
		string barPlacement = "left";
		string direction = bar.get(WritingModeProperty).getSpecifiedWithUnits();
		bool leftToRight = true;
		// An even logical page number counts as firstPage here.
		bool firstPage = !adapter.getRC().getLogicalPageNumberIsOdd();
		// Any writing mode other than "lr-tb" is treated as right to left.
		if (!direction.Equals("lr-tb")) {
			// This includes rl-tb and tb-rl.
			leftToRight = false;
		}
		// Placements map onto "left" or "right"; an unrecognised value keeps the default "left".
		if ("left".Equals(barPlacementString)) {
			barPlacement = "left";
		} else if ("right".Equals(barPlacementString)) {
			barPlacement = "right";
		} else if ("start".Equals(barPlacementString)) {
			if (leftToRight) {
				barPlacement = "left";
			} else {
				barPlacement = "right";
			}
		} else if ("end".Equals(barPlacementString)) {
			if (leftToRight) {
				barPlacement = "right";
			} else {
				barPlacement = "left";
			}
		} else if ("inside".Equals(barPlacementString)) {
			if (firstPage) {
				barPlacement = "right";
			} else {
				barPlacement = "left";
			}
		} else if ("outside".Equals(barPlacementString)) {
			if (firstPage) {
				barPlacement = "left";
			} else {
				barPlacement = "right";
			}
		}
		if ("right".Equals(barPlacement)) {
			// The bar is centred on a line at the given offset outside the chosen edge. With an
			// area width of 100000, offset 5000 and width 2000 this gives 104000 on the right, and
			// -6000 on the left.
			bar.allocation_offset_left_edge = 
				nfra.allocation_ipd + barOffset - barBarWidth / 2;
		} else {
			bar.allocation_offset_left_edge = 0 - barOffset - barBarWidth / 2;
		}
		// not used yet:
		string barStyle = bar.get(ChangeBarStyleProperty).getSpecifiedWithUnits();
		// The bar is positioned against the containing reference area, then painted by
		// WriteBackground inside its own allocation transform.
		bar.transform_basis = ETransformationBasis.ContainingReferenceAreaIncludingNormals;
		tstack.push(TransformationHelper.makeAllocationTransform(tstack, bar));
		adapter.WriteBackground(stack, tstack, bar, true, add_objects);
		tstack.pop();
	}
}
}
