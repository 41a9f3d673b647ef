using ibex4.constants;
using ibex4.collections;
using ibex4.interfaces;
using ibex4.utils;
using ibex4.utils.creators;
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.color;
using ibex4.logical;

namespace ibex4.destinations.pdf.writers {
/// <summary>
/// Turn instructions given in non-PDF format
/// into PDF instructions.  This is how a higher-level
/// component, such as the FOToPDFConverter,
/// can tell a lower-level component, such as a layout manager,
/// to perform an action, without knowing exactly
/// how that lower-level component works.
/// This has been done so that layout managers should not
/// have to deal with PDF objects.
/// Therefore, when you convert for a different output type,
/// such as Java2D, you can use the same layout managers.
/// </summary>
internal class CommonBorderWriterImpl {
	/// <summary>
	/// Gives every border segment the caller's z-index, then writes them. A null object writes
	/// nothing, and so does an object whose border list comes back null.
	/// </summary>
	public static void WriteBorders(WriterAdapter adapter, AreaStack stack, TransformationStack tstack, IAnObjectWithBorders ObjectWithBorders, int ZIndex, bool bAddObjects) {
		if (ObjectWithBorders == null)  return;
		var rc = adapter.getRC();
		FSegmentListWrapper borders = ObjectWithBorders.GetBordersOnly(rc, stack);
		if (borders != null) {	// Only if there are borders.
			foreach (ObjectWithAttributes line in borders.Segments) {
				line.z_index = ZIndex;
			}
			WriterFactory.Write(adapter, stack, tstack, borders, bAddObjects);
		}
	}
	/// <summary>
	/// Draws a single horizontal line across the object's allocation width, at offset zero in the
	/// current transform.
	/// </summary>
	public static void writeHorizontalLine(WriterAdapter adapter, AreaStack stack,  
				TransformationStack tstack, 
				ObjectWithAttributes obj, bool add_objects) {

		var rc = adapter.getRC();
		var borders = new FSegmentListWrapper(rc);

		var bcHorizontalLine = 
			new BorderCreator_HorizontalLine(rc, null, borders);
		// All top and bottom edges are zero and the inner corners equal the outer ones, so the
		// "border" is a zero-height line from 0 to allocation_ipd.
		Corners corners = new Corners();
		corners.outer_left=0;
		corners.outer_right=obj.allocation_ipd;
		corners.OuterTop = 0;
		corners.outer_bottom = 0;
		corners.InnerTop = corners.OuterTop;
		corners.inner_bottom = corners.outer_bottom;
		corners.inner_left = corners.outer_left;
		corners.inner_right = corners.outer_right;
		bcHorizontalLine.drawLine(rc, corners, new FOColour("#FF0000", false), 
			0);

		// obj was already dereferenced above for allocation_ipd, so the segments simply take its
		// z-index.
		if (obj != null) {
			var rootObject = obj;
			foreach (ObjectWithAttributes line in borders.Segments) {
				line.z_index = rootObject.z_index;
			}
		}
		WriterFactory.Write(adapter, stack, tstack, borders, add_objects);
	}
	/// <summary>
	/// Draws a horizontal line at the bottom of the content rectangle, at a y of minus its height.
	/// </summary>
	public static void WriteContentRectangle(WriterAdapter adapter, 
		AreaStack stack, TransformationStack tstack, 
		ObjectWithAttributes obj, bool add_objects) {

		var rc = adapter.getRC();
		var borders = new FSegmentListWrapper(rc);
		var bcHorizontalLine = new BorderCreator_HorizontalLine(rc, null, borders);
		var corners = new Corners();
		// A zero content height falls back to the allocation height. For example, content 0 and
		// allocation 12000 give a line at y = -12000.
		int height = obj.content_block_progression_dimension != 0?
			obj.content_block_progression_dimension : obj.allocation_block_progression_dimension;
		corners.outer_left=0;
		corners.outer_right=obj.content_ipd;
		corners.OuterTop = 0;
		corners.outer_bottom = 0;
		corners.InnerTop = corners.OuterTop;
		corners.inner_bottom = corners.outer_bottom;
		corners.inner_left = corners.outer_left;
		corners.inner_right = corners.outer_right;
		corners.outer_left=0;
		corners.outer_right=obj.content_ipd;
		// Both top and bottom are set to -height, so this is a horizontal line at the bottom edge,
		// not a filled box.
		corners.OuterTop = -height;
		corners.outer_bottom = -height;
		corners.InnerTop = corners.OuterTop;
		corners.inner_bottom = corners.outer_bottom;
		corners.inner_left = corners.outer_left;
		corners.inner_right = corners.outer_right;
		bcHorizontalLine.drawLine(rc, corners, new FOColour("#aaaaff", false), 
			0);
		// These corners describe a one-unit-wide vertical edge from 0 down to -height, but no
		// drawLine call follows, so nothing is drawn from them.
		corners.outer_left=0;
		corners.outer_right= 1;
		corners.OuterTop = 0;
		corners.outer_bottom = -height;
		corners.InnerTop = corners.OuterTop;
		corners.inner_bottom = corners.outer_bottom;
		corners.inner_left = corners.outer_left;
		corners.inner_right = corners.outer_right;

		if (obj != null) {
			var rootObject = obj;
			foreach (ObjectWithAttributes line in borders.Segments) {
				line.z_index = rootObject.z_index;
			}
		}
		WriterFactory.Write(adapter, stack, tstack, borders, add_objects);
	}
	/// <summary>
	/// Writes background fills and then any background images. Images can be clipped to the content
	/// rectangle so that they do not paint over the borders.
	/// </summary>
	public static void WriteBackground(WriterAdapter adapter, AreaStack stack, TransformationStack tstack,
				IAnObjectWithBorders InObject, bool clip_background_images, bool add_objects)  {
		if (InObject == null) return;
		var rc = adapter.getRC();
		// The image list is shared through the rendering context and is cleared here, so it holds
		// only this object's images.
		ExtendedList<object> images = rc.getImageListCleared();
		var borders = new FSegmentListWrapper(rc);
		InObject.getBackgroundOnly(rc, tstack, borders, images);
		// The border transform is offset by the start and before border widths. The fills are
		// written inside it and it is popped before the images are written.
		var transform = TransformationHelper.makeBorderTransform(tstack, (ObjectWithAttributes)InObject, InObject.getBorderStartWidth(), InObject.getBorderBeforeWidth());
		transform.transformed_object = (ObjectWithAttributes)InObject;
		if (InObject is ObjectWithAttributes) {
			var rootObject = (ObjectWithAttributes)InObject;
			foreach (ObjectWithAttributes line in borders.Segments) {
				line.z_index = rootObject.z_index;
			}
		}
		tstack.push(transform);
		WriterFactory.Write(adapter, stack, tstack, borders, add_objects);
		tstack.pop();
		if (!ExtendedList<object>.empty(images)) {
			if (clip_background_images) {
				var pos = (ObjectWithAttributes)InObject;
				// We are going to clip because we are including background images.
				// In case of borders, we must not overlap them.
				// However we do not want to change the place where the image is rendered,
				// so we can't just shrink the width and height of the sides.

				int heightOfClippingArea = pos.content_block_progression_dimension;
				// The clip height uses the same rule as WriteContentRectangle: content height if
				// it is non-zero, otherwise allocation height.
				if (heightOfClippingArea == 0) {
					heightOfClippingArea = pos.allocation_block_progression_dimension;
				}
				PDFClippingRectPush clipPush = new PDFClippingRectPush(
					pos.content_offset_left_edge,
					pos.content_offset_top_edge,
					pos.content_ipd,
					heightOfClippingArea,
					false);
				// The clip push must come before the images and be matched by the pop below. Both
				// are guarded by the same flag, so they stay balanced.
				adapter.addObject(tstack.peek(), clipPush, pos.z_index, add_objects);
			}
			if (InObject is ObjectWithAttributes) {
				var rootObject = (ObjectWithAttributes)InObject;
				foreach (object o in images) {
					if (o is ObjectWithAttributes) {
						((ObjectWithAttributes)o).z_index = rootObject.z_index;
					}
				}
			}
			foreach (object o in images) {
				if (o is AbstractImageInvocation) {
					var ai = (AbstractImageInvocation)o;
					// We want images to be inside of clipping rects etc.
					// The image carries its own transform, which tells the graphic output device
					// where the image will go, so it knows where to output it.
					adapter.addObject(ai.getTransform(), 
						ai, ai.getZIndex(), add_objects);
				}
			}
			if (clip_background_images) {
				// The pop takes its z-index from the object itself, the same as the push.
				var spra = (ObjectWithAttributes)InObject;
				var clipPop = new PDFClippingRectPop();
				adapter.addObject(clipPop, spra.z_index, add_objects);
			}
		} // Else no clipping etc necessary.
	}
}
}
