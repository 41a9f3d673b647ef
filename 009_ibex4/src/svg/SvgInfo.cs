/*
 * Shared state for one SVG rendering, created by Coordinator and filled in by loading and
 * rendering. It holds the context, tree, sizes, gradients, resource usage and nested images.
 */
using System;

using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.helpers;

namespace ibex4.svg
{
    internal class SvgInfo
    {

		public ObjectWithAttributes containing_fo; // For use of capturing other properties that override, CSS sizing etc.
		public bool use_transparency_group;
		public FRenderingContext rc;
		public float outer_size_X_pts;
		public float outer_size_Y_pts;
		public float inner_width_userspace_pixels;
		public float inner_height_userspace_pixels;
		public SvgTree tree;
		public ExtendedMap<Object,Object> gradients = new ExtendedMap<object,object>();
		public ResourceUsage resource_usage = new ResourceUsage();

		public ExtendedList<Object> nested_images = new ExtendedList<Object>();

		public int getOuterWidth()
		{
			// Points times 1000, truncated toward zero: 72.5 pt gives 72500, and 0.0004 pt gives
			// 0.
			return (int)(outer_size_X_pts * 1000);
		}

		public int getOuterHeight()
		{
			return (int)(outer_size_Y_pts * 1000);
		}
	}
}
