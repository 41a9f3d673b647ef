/*
 * Emits a box's background color and first background image as drawing objects sized to the area
 * inside its borders. The constructor captures the source's borders, the segment list that
 * receives the color rectangle, and a separate list that receives image invocations.
 * createBackground stores the column offsets and derives the four border widths through the
 * inherited calculateRotatedBorderWidths before either output step, since both steps subtract
 * those widths. The image path is taken from a url(...) value, placed by keyword, percentage or
 * length, and tiled according to background-repeat. Each tile goes through outputImage, which
 * pushes a transform onto the shared stack and pops it again.
 */
namespace ibex4.utils.creators;

using ibex4.collections;
using ibex4.destinations.pdf;
using ibex4.destinations.pdf.primitives;
using ibex4.destinations.pdf.writers;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.formattingobjects.tables;
using ibex4.imageloaders;
using ibex4.logging;
using ibex4.logical;
using ibex4.properties;
using ibex4.regularex;
using ibex4.renderer;
using ibex4.constants;

// Generates background image and background color objects according to
// rules specified in
// http://www.w3.org/TR/xsl/slice6.html#properties-for-borders-and-bg
// , to be output to renderer's stream before borders.
internal class BackgroundCreator
	: DecorationCreator {

	/// <summary>
	/// Supplied by the caller and only appended to here, one invocation per tile that outputImage
	/// keeps.
	/// </summary>
	private ibex4.formattingobjects.ExtendedList<object> _put_background_images_here;

	/// <summary>
	/// Borders are read only when a source is given; otherwise _borders stays unset and
	/// calculateRotatedBorderWidths later returns false without touching the widths.
	/// </summary>
	public BackgroundCreator (FRenderingContext rc, ObjectWithAttributes source, FSegmentListWrapper block, ibex4.formattingobjects.ExtendedList<object> put_background_images_here) {
		_rc = rc;
		_source = source;
		if (_source != null) {
			_borders = _source.getBorders();
		}
		_put_background_images_here = put_background_images_here;
		_border_block = block;
	}
	
	// Borders overwrite background images.
	public void createBackground (FRenderingContext rc, TransformationStack tstack, ObjectWithAttributes prioritySource, int col_num_left, int col_num_right) {
		// When the color is absent or transparent and the image is none, the method returns before
		// any widths are computed, so nothing is emitted.
		bool need_to_make_background_color = true;
		bool need_to_make_background_image = true;
		if (_source.background_color == null || _source.background_color.getIsTransparent()) {
			need_to_make_background_color = false;
		}
		Property background_image_prop = _source.get(Ids.BACKGROUND_IMAGE);
		if (background_image_prop.getIsNone()) {
			need_to_make_background_image = false;
		}
		if (!need_to_make_background_color && !need_to_make_background_image) {
			return;
		}
		// These must be set before calculateRotatedBorderWidths, which passes the left offset to
		// the top, bottom and left width lookups and the right offset to the right one.
		_column_offset_within_cell_left  = col_num_left;
		_column_offset_within_cell_right = col_num_right;
		calculateRotatedBorderWidths();
		if (need_to_make_background_color) {
			addBackgroundColor(rc);
		}
		if (need_to_make_background_image) {
			addBackgroundImage(rc, tstack, background_image_prop);
		}
	}
	
	private void addBackgroundColor (FRenderingContext rc) {
		if (_source.background_color == null || _source.background_color.getIsTransparent()) {
			return;
		}
		// A zero or negative allocation in either direction produces no rectangle.
		if (_source.allocation_block_progression_dimension <= 0 || _source.allocation_ipd <= 0) {
			return;
		}
		// The rectangle spans the inner area with negative y; e.g. allocation_ipd 10000 with 500
		// borders left and right gives _end.ax 9000, and a block-progression dimension of 4000
		// with 1000 borders top and bottom gives _end.ay -2000.
		_start.ax = 0;
		_end.ax   = _source.allocation_ipd - _right_width - _left_width;
		_start.ay = 0;
		_end.ay   = -(_source.allocation_block_progression_dimension - _bottom_width - _top_width);
		FilledRectangle filled_rectangle = new FilledRectangle(rc, _start, _end, _source.background_color);
		_border_block.Add(filled_rectangle);
	}

	private void addBackgroundImage (FRenderingContext rc, TransformationStack tstack, Property backgroundImageProp) {
		if (backgroundImageProp == null || backgroundImageProp.getIsNone()) {
			return;
		}
		// Stays -1 when the source sets no DPI of its own or reading it throws; the value is
		// passed straight to getImage.
		int mp_internal_gridsize = -1;
		if (_source.GetHasPropertyNotInherited(Ids.DPI)) {
			try {
				mp_internal_gridsize = _source.get(Ids.DPI).getInteger(_source);
			} catch (Exception) {
				// If this fails, continue.
			}
		}
		string raw_url = backgroundImageProp.getString(_source);
		string get_url = raw_url;
		
		RegexWrapper rw = rc.getRegexWrapperFactory().make("^url\\(\\s*(['|\"]?)(.*)\\1\\s*\\)$");
		// A bare value such as a.png, which neither matches nor starts with url(, is wrapped as
		// url(a.png) and tested again; if it still fails, a warning is logged and nothing is
		// drawn.
		if (!rw.getIsMatch(get_url) && get_url != null && !get_url.StartsWith ("url(", StringComparison.Ordinal)) {
			get_url = "url(" + get_url + ")";
			if (!rw.getIsMatch(get_url)) {
				Logger.getLogger().warning("background image '" + raw_url + "' cannot be parsed");
				return;
			}
		}

		// The path is the pattern's second group, the text between the parentheses without the
		// optional quote that the first group captures and the backreference repeats; e.g.
		// url('a.png') yields a.png.
		string path = rw.execute(get_url).value(0, 2);
		
		ibex4.formattingobjects.ExtendedList<ibex4.logical.LogicalImage> images = _rc.getImage(path, (ObjectWithAttributes)null, mp_internal_gridsize, (ExtendedMap<string, string>)null);
		// Nothing is drawn when the loader returns no images.
		if (images == null || images.Count == 0) {
			return;
		}
		
		// Instead of using backgroundImageLayerProp,
		// implement the defaults specified in
		// http://www.w3.org/TR/CSS21/colors.html#propdef-background
		//
		// background-position
		Property background_position_x    = _source.get(Ids.BACKGROUND_POSITION_HORIZONTAL);
		Property background_position_y    = _source.get(Ids.BACKGROUND_POSITION_VERTICAL);
		Property background_repeat_prop   = _source.get(Ids.BACKGROUND_REPEAT);
		
		// Positions are compared as specified text so keywords and literal percentages such as 50%
		// match exactly before other values are resolved as lengths.
		string  horiz_val  = background_position_x.getSpecifiedWithUnits();
		string  vert_val   = background_position_y.getSpecifiedWithUnits();
		string  repeat_val = background_repeat_prop.getString(_source);

		// Only the first image in the list is output.
		{
			LogicalImage logical_image     = images.getAt(0);
			int          image_width_mps   = logical_image.getWidthMps();
			int          image_height_mps  = logical_image.getHeightMps();
			int          possible_pos_x    = 0;
			int          possible_pos_y    = 0;
			// Inner box size used for keyword placement; e.g. allocation_ipd 10000 with 500
			// borders on each side gives 9000.
			int          mp_width          = _source.allocation_ipd - _left_width - _right_width;
			int          mp_height         = _source.allocation_block_progression_dimension - _top_width - _bottom_width;

			//
			// HORIZONTAL - default is per http://www.w3.org/TR/CSS21/colors.html#propdef-background
			//
			if ("left".Equals(horiz_val) || "0%".Equals(horiz_val)) {
				possible_pos_x = 0;
			}
			else if ("center".Equals(horiz_val) || "50%".Equals(horiz_val)) {
				// With mp_width 9000 and an image 3000 wide this gives 4500 - 1500 = 3000.
				possible_pos_x = (mp_width / 2) - (image_width_mps / 2);
			}
			else if ("right".Equals(horiz_val)) {
				// Aligns the image's right edge with the inner right edge; the result is negative
				// when the image is wider than the inner box.
				possible_pos_x = mp_width - image_width_mps;
			}
			else {
				//
				// 0% means that the point 0 0 in the image
				// is lined up with the point 0 0 in the canvas.
				// 100% means the same for 100% of the way along
				// both the image and the canvas.
				//
				int pad_width = _source.allocation_ipd - image_width_mps;
				// Other values are resolved through a throwaway line parent whose allocation_ipd
				// is the space left beside the image, so a percentage can resolve against that
				// leftover width; when the image is at least as wide as the allocation, x stays 0.
				if (pad_width > 0) {
					ObjectWithAttributes fpc = new FPCDATA(_rc, 0f, _rc.GetLogicalPage());
					ObjectWithAttributes parent = new FFOLine(_rc);
					fpc.setParent(parent);
					parent.allocation_ipd = pad_width;
					possible_pos_x = background_position_x.getMps(fpc);
				}
			}
			
			//
			// VERTICAL
			//
			if ("top".Equals(vert_val) || "0%".Equals(vert_val)) {
				possible_pos_y = 0;
			}
			else if ("center".Equals(vert_val) || "50%".Equals(vert_val)) {
				possible_pos_y = (mp_height / 2) - (image_height_mps / 2);
			}
			else if ("bottom".Equals(vert_val)) {
				possible_pos_y = mp_height - image_height_mps;
			}
			else {
				//
				// 0% means that the point 0 0 in the image
				// is lined up with the point 0 0 in the canvas.
				// 100% means the same for 100% of the way along
				// both the image and the canvas.
				//
				int height = _source.allocation_block_progression_dimension - image_height_mps;
				// Same scheme vertically; y stays 0 when the image is at least as tall as the
				// allocation.
				if (height > 0) {
					ObjectWithAttributes fpc = new FPCDATA(_rc, 0f, _rc.GetLogicalPage());
					ObjectWithAttributes parent = new FOBlock(_rc);
					fpc.setParent(parent);
					parent.allocation_ipd = height;
					possible_pos_y = background_position_y.getMps(fpc);
				}
			}
			
			//
			// REPEAT AND REPEAT-X AND REPEAT-Y AND NO-REPEAT
			//
			if ("repeat-y".Equals(repeat_val)) {
				// Restarts at the top and steps down by the image height until the allocation
				// height is reached, keeping the computed x; e.g. height 10000 with a 4000 image
				// draws tiles at 0, 4000 and 8000.
				possible_pos_y = 0;
				while (possible_pos_y < _source.allocation_block_progression_dimension) {
					outputImage(rc, tstack, logical_image, possible_pos_x + _left_width, possible_pos_y + _top_width);
					// A zero or negative height would never advance the loop, so it stops after
					// the first tile.
					if (image_height_mps <= 0) {
						Logger.getLogger().info("background image height is zero");
						return;
					}
					possible_pos_y += image_height_mps;
				}
			}
			else if ("repeat-x".Equals(repeat_val)) {
				// Mirrors repeat-y along the inline axis, keeping the computed y.
				possible_pos_x = 0;
				while (possible_pos_x < _source.allocation_ipd) {
					outputImage(rc, tstack, logical_image, possible_pos_x + _left_width, possible_pos_y + _top_width);
					if (image_width_mps <= 0) {
						Logger.getLogger().info("background image width is zero");
						return;
					}
					possible_pos_x += image_width_mps;
				}
			}
			else if ("repeat".Equals(repeat_val)) {
				// Draws rows from the top, each row from the left; a zero width ends a row after
				// one tile, and a zero height ends the whole grid after the first row.
				possible_pos_y = 0;
				while (possible_pos_y < _source.allocation_block_progression_dimension) {
					possible_pos_x = 0;
					while (possible_pos_x < _source.allocation_ipd) {
						outputImage(rc, tstack, logical_image, possible_pos_x + _left_width, possible_pos_y + _top_width);
						if (image_width_mps == 0) {
							Logger.getLogger().info("background image width is zero");
							break;
						}
						possible_pos_x += image_width_mps;
					}
					if (image_height_mps == 0) {
						Logger.getLogger().info("background image height is zero");
						return;
					}
					possible_pos_y += image_height_mps;
				}
			}
			else {
				// Must be "no-repeat".
				outputImage(rc, tstack, logical_image, possible_pos_x + _left_width, possible_pos_y + _top_width);
			}
		}
	}

	/// <summary>
	/// Offsets arrive with the border widths already added, so tiles are placed relative to the
	/// outer allocation.
	/// </summary>
	private void outputImage (FRenderingContext rc, TransformationStack tstack, LogicalImage logical_image, int offset_from_left, int offset_from_top) {

		int allocation_ipd                  = _source.allocation_ipd;
		int allocation_block_progression_dimension = _source.allocation_block_progression_dimension;
		int image_width_mps                 = logical_image.getWidthMps();
		int image_height_mps                = logical_image.getHeightMps();
		int from_left                       = offset_from_left;
		int from_top                        = offset_from_top;

		// Just don't bother doing anything if the image is outside the clip.
		if (offset_from_left + image_width_mps < 0) {
			return;
		}
		if (offset_from_left > allocation_ipd) {
			return;
		}
		if (offset_from_top + image_height_mps < 0) {
			return;
		}
		if (offset_from_top > allocation_block_progression_dimension) {
			return;
		}

		PDFTransparencyGroupXObject tg_xobj = AbstactImageInvocationWriter.createXObjectAndMaybeTransparencyGroup(rc, logical_image);
		Name image_pointer = AbstactImageInvocationWriter.getImageNamePointer(logical_image, tg_xobj);
		// This is the caller's stack itself, so every push here is matched by a pop before
		// returning.
		TransformationStack tstack_local      = tstack;
		FTransform    transform_local    = TransformationHelper.makeBorderTransform(tstack_local, tstack_local.peek().transformed_object, from_left, from_top);
		tstack_local.push(transform_local);
		if (logical_image is VectorImage) {
			VectorImageInvocation invocation = new VectorImageInvocation((VectorImage)logical_image, image_pointer, tg_xobj, 0, true);
			// Vector images keep their natural size, with unit raw-to-scaled ratios and the
			// current top transform.
			invocation.setRawToScaledRatioWidth (1.0f)
					  .setRawToScaledRatioHeight(1.0f)
					  .setScaledWidth  (logical_image.getWidthMps())
					  .setScaledHeight (logical_image.getHeightMps())
					  .setTransform    (tstack_local.peek());
			_put_background_images_here.push_back(invocation);
		}
		else {
			// Bitmaps get an extra transform shifted by the image height, captured in the
			// invocation and popped again before the outer transform.
			FTransform correct_bitmap_flip = TransformationHelper.makeBorderTransform(tstack_local, tstack_local.peek().transformed_object, 0, logical_image.getHeightMps());
			tstack_local.push(correct_bitmap_flip);
			AbstractImageInvocation invocation = new BitmapInvocation(logical_image, image_pointer, tg_xobj, 0, true);
			invocation.setScaledWidth (logical_image.getWidthMps())
					  .setScaledHeight(logical_image.getHeightMps())
					  .setTransform   (tstack_local.peek());
			tstack_local.pop();
			_put_background_images_here.push_back(invocation);
		}
		// Removes the placement transform, leaving the stack as it was on entry.
		tstack_local.pop();
	}
}
