using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.intermediateformat;
using ibex4.logging;
using ibex4.regions;
using ibex4.renderer;
using ibex4.svg.nodes;
using ibex4.svg.properties;
using ibex4.utils;
using ibex4.utils.helpers;
namespace ibex4.svg.nodewriters {
#nullable disable warnings

/**
	 *   Writes out a <svg> node. Used to write all <svg>, whether root or 
	 *   nested.  Deals with ViewBox and preserveAspectRatio attributes.
	 * 
	 */
	internal class SvgNodeWriter : FNodeWriter {

		/**
		 *   Inherits from FNodeWriter
		 * 
		 */
		public override void Write(FSvgRenderer rend, FSvgNode node, int z_index, bool first_pass)
		{
			// Nodes of any other type are ignored silently, so a writer registered for the wrong
			// node type draws nothing and raises no error.
			if((node is SvgNode) == false)
				return;

			FRenderingContext rc = rend.getRC();
			SvgNode svg = (node as SvgNode);

			// The four cases differ in where the clip box comes from and in whether clip or
			// transforms are pushed first; each case keeps its own count of pushes so that it can
			// pop them all.
			if(svg.getIsRoot())
			{
				if(svg.getHasViewbox())
				{
					WriteRootWithViewbox(rend, svg, z_index, first_pass);
				}
				else
				{
					WriteRootWithNoViewbox(rend, svg, z_index, first_pass);
				}
			}
			else
			{
				if(svg.getHasViewbox())
				{
					WriteNotRootWithViewbox(rend, svg, z_index, first_pass);
				}
				else
				{
					WriteNotRootWithNoViewbox(rend, svg, z_index, first_pass);
				}
			}
		}

		private void WriteRootWithViewbox(FSvgRenderer rend, SvgNode svg, int z_index, bool first_pass)
		{
			FRenderingContext rc = rend.getRC();

			/*
			 *	We are given (usually) a width and a height in millipoints.  This is our outer size, ie. a 'box'
			 *	of this size must be fitted into the available space.  If no outer size is given, the
			 *	default SVG width and height from the settings are used.
			 *
			 *	The outer box is fitted to the available space, then the ViewBox is fitted to the
			 *	outer box, and finally we translate to take account of the min_x and min_y values of 
			 *  the ViewBox.
			 *
			 *	The clip rectangle is the outer box, not the viewbox.
			 */

			float outer_width_points = (svg.getOuterWidthMps() * 0.001f);
			float outer_height_points = (svg.getOuterHeightMps() * 0.001f);

			/*
			 *	Get x and y of the viewport, or default to zero.
			 */
			float svg_x = svg.getX();
			float svg_y = svg.getY();
			float svg_width = svg.getWidth();
			float svg_height = svg.getHeight();

			// A zero or negative outer size falls back to the settings defaults, so the fits below
			// never divide by a zero extent.
			if(outer_width_points <= 0)
			{
				Logger.getLogger().info("svg image has no width, using Settings.SVGDefaultWidthPoints(" + rc.Settings.SVGDefaultWidthPoints.ToString() + "pts)");
				outer_width_points = rc.Settings.SVGDefaultWidthPoints;
			}
            if (outer_height_points <= 0)
            {
                Logger.getLogger().info("svg image has no height, using Settings.SVGDefaultHeightPoints(" + rc.Settings.SVGDefaultHeightPoints.ToString() + "pts)");
                outer_height_points = rc.Settings.SVGDefaultHeightPoints;
            }

            // A zero width or height becomes the outer size in pixels at 4/3 pixels per point. For
            // example, 300000 millipoints is 300 points, and 300 * 1000 * 0.0013333333 gives 400.
            if (svg_width == 0)
				svg_width = (outer_width_points * 1000f)  * ConverterUtil.MPS_TO_PX;

			if(svg_height == 0)
				svg_height = (outer_height_points * 1000f) * ConverterUtil.MPS_TO_PX;

			int extra_pops = 0;

			SvgRect viewport_box = new SvgRect(0f, 0f, svg_width, svg_height);			
			SvgRect outer_box = null;

			SvgRect outer_svg_rect = new SvgRect(0f, 0f, outer_width_points, outer_height_points);

			outer_box = new SvgRect(0f, 0f, outer_width_points, outer_height_points);

			SvgPoint pt_translate_1 = new SvgPoint();
			SvgPoint pt_scale_1 = new SvgPoint();
			SvgPoint pt_translate_2 = new SvgPoint();
			SvgPoint pt_scale_2 = new SvgPoint();
			// The inner box is the outer box in pixels (points * 4/3). The first fit maps points
			// to pixels, and the second fits the view box into those pixels.
			SvgRect vb_innerbox = new SvgRect(0f, 0f, outer_width_points * ConverterUtil.PTS_TO_PX, outer_height_points * ConverterUtil.PTS_TO_PX);

			SvgViewbox vb_outerbox = new SvgViewbox(0f, 0f, outer_width_points * ConverterUtil.PTS_TO_PX, outer_height_points * ConverterUtil.PTS_TO_PX);

			rend.fitToViewbox(svg, outer_svg_rect, vb_outerbox, pt_translate_1, pt_scale_1, false);	// to viewport pixels

			SvgViewbox viewBox = svg.getViewBox();
			rend.fitToViewbox(svg, vb_innerbox, viewBox, pt_translate_2, pt_scale_2, false);	// to viewport pixels

			// Unlike WriteRootWithNoViewbox, this adds the result of setOuterSize to extra_pops,
			// so the two root paths pop different numbers of times.
			extra_pops += rend.setOuterSize(outer_svg_rect);

			// The order is outer fit, then view box fit, then the min_x/min_y shift. The shift is
			// applied last so that it is in view box units. For example, a view box of (10, 20,
			// ...) moves content by (-10, -20) before scaling.
			extra_pops += rend.translateTransform(pt_translate_1);
			extra_pops += rend.scaleTransform(pt_scale_1);

			extra_pops += rend.translateTransform(pt_translate_2);
			extra_pops += rend.scaleTransform(pt_scale_2);


            // The view box is not checked for null here. This path relies on getHasViewbox having
            // been true.
            SvgPoint translate_3 = new SvgPoint(-viewBox.min_x, -viewBox.min_y);
            extra_pops += rend.translateTransform(translate_3);

            string overflow = svg.getString("overflow", "visible");
			ClipProperty clp = svg.getClipProperty();


			// The outer box is used as the clip only when clip is auto and overflow hides content.
			// Here the default overflow is "visible", so a root draws unclipped unless told
			// otherwise. An explicit clip rect wins regardless of overflow.
			if(clp.getIsAuto() && (overflow == "scroll" || overflow == "hidden" || overflow.Length == 0))
			{
				// The clip is pushed after all the transforms, so outer_box is in the transformed
				// space at this point.
				extra_pops += rend.pushClip(outer_box);
			}
			else if(clp.getIsRect())
			{
				extra_pops += rend.pushClip(clp.getRect());
			}


			ExtendedList<FSvgNode> children = svg.getChildren();
			NodeWriterFactory.write(rend, children, z_index, first_pass);

			// Every push counted above is undone here, in one pop per count, after the children
			// are written.
			for(; extra_pops > 0; --extra_pops)
				rend.popTransform(svg);

		}

		private void WriteRootWithNoViewbox(FSvgRenderer rend, SvgNode svg, int z_index, bool first_pass)
		{
			FRenderingContext rc = rend.getRC();

			/*
			 *	We are given (usually) a width and a height in millipoints.  This is our outer size, ie. a 'box'
			 *	of this size must be fitted into the available space.  If no outer size is given, the
			 *	default SVG width and height from the settings are used.
			 *
			 *	The clip rectangle is the outer box.
			 */

			float outer_width_points = (svg.getOuterWidthMps() * 0.001f);
			float outer_height_points = (svg.getOuterHeightMps() * 0.001f);

			/*
			 *	Get x and y of the viewport, or default to zero.
			 */
			float svg_x = svg.getX();
			float svg_y = svg.getY();
			float svg_width = svg.getWidth();
			float svg_height = svg.getHeight();

			if(outer_width_points <= 0)
			{
				Logger.getLogger().info("svg image has no width, using Settings.SVGDefaultWidthPoints(" + rc.Settings.SVGDefaultWidthPoints.ToString() + "pts)");
				outer_width_points = rc.Settings.SVGDefaultWidthPoints;
			}
            if (outer_height_points <= 0)
            {
                Logger.getLogger().info("svg image has no height, using Settings.SVGDefaultHeightPoints(" + rc.Settings.SVGDefaultHeightPoints.ToString() + "pts)");
                outer_height_points = rc.Settings.SVGDefaultHeightPoints;
            }

            if (svg_width == 0)
				svg_width = (outer_width_points * 1000f)  * ConverterUtil.MPS_TO_PX;

			if(svg_height == 0)
				svg_height = (outer_height_points * 1000f) * ConverterUtil.MPS_TO_PX;

			int extra_pops = 0;

			SvgRect viewport_box = new SvgRect(0f, 0f, svg_width, svg_height);			
			SvgRect outer_box = null;

			SvgRect outer_svg_rect = new SvgRect(0f, 0f, outer_width_points, outer_height_points);

			outer_box = new SvgRect(0f, 0f, outer_width_points, outer_height_points);

            svg.getViewBox();
			SvgPoint pt_translate_1 = new SvgPoint();
			SvgPoint pt_scale_1 = new SvgPoint();
			SvgRect vb_innerbox = new SvgRect(0f, 0f, outer_width_points * ConverterUtil.PTS_TO_PX, outer_height_points * ConverterUtil.PTS_TO_PX);
			SvgViewbox vb_outerbox = new SvgViewbox(0f, 0f, outer_width_points * ConverterUtil.PTS_TO_PX, outer_height_points * ConverterUtil.PTS_TO_PX);

			rend.fitToViewbox(svg, outer_svg_rect, vb_outerbox, pt_translate_1, pt_scale_1, false);	// to viewport pixels

			// The value returned here is not added to extra_pops, unlike in the view box root
			// case.
			rend.setOuterSize(outer_svg_rect);

         extra_pops += rend.translateTransform(pt_translate_1);
			extra_pops += rend.scaleTransform(pt_scale_1);


         string overflow = svg.getString("overflow", "visible");
			ClipProperty clp = svg.getClipProperty();


			if(clp.getIsAuto() && (overflow == "scroll" || overflow == "hidden" || overflow.Length == 0))
			{
				extra_pops += rend.pushClip(outer_box);
			}
			else if(clp.getIsRect())
			{
				extra_pops += rend.pushClip(clp.getRect());
			}

			NodeWriterFactory.write(rend, svg.getChildren(), z_index, first_pass);

			for(; extra_pops > 0; --extra_pops)
				rend.popTransform(svg);

		}


		private void WriteNotRootWithViewbox(FSvgRenderer rend, SvgNode svg, int z_index, bool first_pass)
		{
			FRenderingContext rc = rend.getRC();

			/*
			 *	We are given x and y, and an inner width and height.
			 * 
			 *	The ViewBox is fitted to the width and height, giving a translation and a scale.
			 *
			 *  The clip rectangle will be the x, y, width and height as given, not taking any viewbox 
			 *  into account.
			 */

			float x = (float) svg.getX();
			float y = (float) svg.getY();

			float width = svg.getWidth();
			float height = svg.getHeight();

			int extra_pops = 0;

			SvgRect inner = new SvgRect(0, 0, width, height);		// in pixels
			SvgPoint translate_1 = new SvgPoint();
			SvgPoint scale_1 = new SvgPoint();



			SvgViewbox vb = svg.getViewBox();

			rend.fitToViewbox(svg, inner, vb, translate_1, scale_1, false);	// to viewport pixels

			SvgRect clip_box = new SvgRect(x, y, width, height);
			// A nested svg defaults overflow to "hidden", so it clips unless told otherwise. This
			// differs from the root default of "visible".
			string overflow = svg.getString("overflow", "hidden");
			ClipProperty clp = svg.getClipProperty();

			// The clip is pushed before the view box transform, so it is in the parent's units at
			// x, y, width, height, which follows the rule that the view box is not taken into
			// account.
			if(clp.getIsAuto() && (overflow == "scroll" || overflow == "hidden" || overflow.Length == 0))
			{
				extra_pops += rend.pushClip(clip_box);
			}
			else if(clp.getIsRect())
			{
				extra_pops += rend.pushClip(clp.getRect());
			}


			extra_pops += rend.translateTransform(new SvgPoint(x, y));
			extra_pops += rend.translateTransform(translate_1);
			extra_pops += rend.scaleTransform(scale_1);

			NodeWriterFactory.write(rend, svg.getChildren(), z_index, first_pass);

			for(; extra_pops > 0; --extra_pops)
				rend.popTransform(svg);

		}

		private void WriteNotRootWithNoViewbox(FSvgRenderer rend, SvgNode svg, int z_index, bool first_pass)
		{
			FRenderingContext rc = rend.getRC();

			/*
			 *	We are given x and y - the supplied translation, and an inner width and height.
			 *
			 *  The clip rectangle will be the width and height as given, after translating to x and y.
			 */

			float x = (float) svg.getX();
			float y = (float) svg.getY();

            SvgPoint viewbox_translateXY = new SvgPoint(x, y);
			int extra_pops = 0;

			// Here the translation comes first, so the clip box starts at 0,0 and lands at x, y.
			extra_pops += rend.translateTransform(viewbox_translateXY);

			
			// push the clip
			string overflow = svg.getString("overflow", "hidden");
			ClipProperty clp = svg.getClipProperty();

			if(clp.getIsAuto() && (overflow == "scroll" || overflow == "hidden" || overflow.Length == 0))
			{
				SvgRect clip_box = new SvgRect(0f, 0f, svg.getWidth(), svg.getHeight());
				extra_pops += rend.pushClip(clip_box);
			}
			else if(clp.getIsRect())
			{
				extra_pops += rend.pushClip(clp.getRect());
			}


			NodeWriterFactory.write(rend, svg.getChildren(), z_index, first_pass);

			for(; extra_pops > 0; --extra_pops)
				rend.popTransform(svg);

		}


	}

}
