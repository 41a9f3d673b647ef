/*
 * Drives one SVG rendering. The constructor prepares an SvgInfo with an empty SvgTree and the
 * rendering context. A loader then fills the tree, either from bytes at a URL or from an inline
 * string, and complete renders it into a new MemoryStream. The getters read the size, resources
 * and nested images that loading and rendering left in the shared SvgInfo.
 */
using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.renderer;
using ibex4.svg.xml;
using ibex4.utils;
using System;
using System.IO;

namespace ibex4.svg
{
    internal class Coordinator
	{
		private SvgInfo _info;

		public Coordinator(FRenderingContext rc, ObjectWithAttributes containing_fo)
		{
			this._info = new SvgInfo();
			this._info.tree = new SvgTree();
			this._info.containing_fo = containing_fo;
			this._info.rc = rc;
		}

		/// <summary>
		/// Style sheets must be set up before styles are applied, and both must happen before
		/// rendering.
		/// </summary>
		public MemoryStream complete()
		{
			this._info.tree.setupStyleSheets();
			this._info.tree.applyStyles();
			MemoryStream ms = new MemoryStream();
			FSvgRenderer sr = new FSvgRenderer(this._info);
			sr.render(this._info.rc, this._info.tree, ms);
			return ms;
		}

		public bool getUseTransparencyGroup()
		{
			return this._info.use_transparency_group;
		}

		public MemoryStream RenderFromURL(byte[] data, Uri baseUri, String url)
		{
			LanguageSpecificSvgLoader loader = new LanguageSpecificSvgLoader();
			loader.loadTreeFromXML(this._info, data, baseUri, url);
			return this.complete();
		}

		public MemoryStream RenderFromInlineString(String xml)
		{
			LanguageSpecificSvgLoader loader = new LanguageSpecificSvgLoader();
			loader.loadTreeFromXML(this._info, xml);
			return this.complete();
		}

		public int getWidthInMps()
		{
			return this._info.getOuterWidth();
		}

		public int getHeightInMps()
		{
			return this._info.getOuterHeight();
		}

		public ResourceUsage getResources()
		{
			return this._info.resource_usage;
		}

		public ExtendedList<Object> getNestedImages()
		{
			return this._info.nested_images;
		}
	}
}
