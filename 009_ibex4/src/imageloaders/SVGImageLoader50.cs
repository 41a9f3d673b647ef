/*
 * Recognises SVG content and renders it through a Coordinator into vector data. The result is
 * wrapped as a VectorImage carrying its resources, size in mps, nested images and
 * transparency-group flag. Markup held in memory is rendered from a string, while other sources
 * are rendered against each document base URI in turn until one yields output.
 */
namespace ibex4.imageloaders;

using System;
using System.IO;
using ibex4.svg;
using ibex4.renderer;
using ibex4.utils.security;
using ibex4.exceptions;
using ibex4.io;
using ibex4.logging;
using ibex4.logical;
using ibex4.utils;
using ibex4.utils.helpers;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
class SVGImageLoader50 : BaseImageLoader {
		public SVGImageLoader50(byte[] data, string fileName)
			: base(data, fileName)
		{
		}
		
		/// <summary>
		/// Checks, in order, the MIME type, the file name, and then whether the UTF-8 text contains
		/// the SVG namespace. For example, a name ending in "svg" is accepted whatever its MIME
		/// type.
		/// </summary>
		public static bool supports(FRenderingContext rc, string fileName, byte[] bytes, string mimeType) {
			if (mimeType != null) {
				if (mimeType.IndexOf("image/svg+xml") > -1) {
					return true;
				} else if (mimeType.IndexOf("image/svg-xml") > -1) {
					return true;
				}
			}
			if (fileName != null) {
				// EndsWith is case-sensitive here, so a name ending in "SVG" falls through to the
				// content check.
				if (fileName.EndsWith("svg")) {
					return true;
				} else if(fileName.StartsWith("inline-svg-")) {
					return true;
				}

			}
			//check for w3 identifier in bytes
			try {
				if (bytes != null) {
					string kmp = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
					if (kmp != null && kmp.IndexOf("http://www.w3.org/2000/svg") > 0) {
						return true;
					}
				}
			} catch {
			}
			return false;
		}
		public override ExtendedList<LogicalImage> Load(FRenderingContext rc, ObjectWithAttributes containing_fo, bool convertPNGToJPEG, int selectedPage) {
			LogicalImage image = null;
			FRenderingContext nrc = rc;
			try {
				
				// The name picks the rendering route: inline and data-URL names mean m_data holds
				// the markup, and any other name is resolved against the base URIs.
				string entityName = getFileName();
				if (entityName == null) {
					return null;
				}
				MemoryStream memoryStream = null;
				Coordinator ourSVGGraphics = new Coordinator(nrc, containing_fo);
				
				if (entityName.StartsWith("inline-svg-")) {
					string inlineSVG = System.Text.Encoding.UTF8.GetString(m_data, 0, m_data.Length);
					memoryStream = ourSVGGraphics.RenderFromInlineString(inlineSVG);
				} else if(entityName.StartsWith("data:application/ibex-image,")){
					string inlineSVG = System.Text.Encoding.UTF8.GetString(m_data, 0, m_data.Length);
					memoryStream = ourSVGGraphics.RenderFromInlineString(inlineSVG);
				} else if(entityName.StartsWith("data:image/")){
					string inlineSVG = System.Text.Encoding.UTF8.GetString(m_data, 0, m_data.Length);
					memoryStream = ourSVGGraphics.RenderFromInlineString(inlineSVG);
				}else {
					// A base URI that throws is logged and the next one is tried; the loop stops
					// at the first non-null stream.
					ExtendedList<object> baseUris = rc.getDocument().getBaseUri_XML();
					
					foreach(string baseUri in baseUris){
						try {
							Uri uri = new Uri(baseUri);
							memoryStream = ourSVGGraphics.RenderFromURL(m_data, uri, entityName);
							if(memoryStream!=null)
								break;
						} catch (Exception ex) {
							Logger.getLogger().info("Exception loading image " + entityName + " " + ex.Message);
						}
					}
				}
				// When no route produces a stream, the result is null, not an empty list.
				if (memoryStream == null) {
					return null;
				}
				VectorImage vimage = new VectorImage();
				vimage.setVectorData(memoryStream);
				vimage.setResourceUsage(ourSVGGraphics.getResources());
				vimage.setHeightMps(ourSVGGraphics.getHeightInMps());
				vimage.setWidthMps(ourSVGGraphics.getWidthInMps());
				vimage.setNestedImages(ourSVGGraphics.getNestedImages());
				vimage.setUseTransparencyGroup(ourSVGGraphics.getUseTransparencyGroup());
				image = vimage;
				// Alt text is copied only when the containing object is an external-graphic.
				if (containing_fo is FOExternalGraphic) {
					FOExternalGraphic fger = containing_fo as FOExternalGraphic;
					image.Alt = fger.GetAlt();
				}
			} catch (Exception ex) {
				Logger.getLogger().severe("Exception processing SVG image " +ex.Message+"\n"+ex.StackTrace);
				return null;
			}
			return new ExtendedList<LogicalImage> { image };
		}
	}
