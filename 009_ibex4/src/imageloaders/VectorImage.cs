/*
 * A logical image of vector type that holds rendered vector bytes together with the resources,
 * fonts and nested images they use. Its size is set by the loader, so computeDimensions does
 * nothing here.
 */
namespace ibex4.imageloaders;

using System.IO;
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
class VectorImage : LogicalImage {
		public VectorImage() : base(ImageType.Vector) {
		}
		ResourceUsage _resources;
		ExtendedList<object> _nested_images;
		UsedFontCollection _usedFonts;
		byte[] _vectorData;
		public void setUsedFonts(UsedFontCollection fonts) {
			_usedFonts = fonts;
		}
		public UsedFontCollection getUsedFonts() {
			return _usedFonts;
		}
		/// <summary>
		/// ToArray copies the stream's whole content regardless of its current Position.
		/// </summary>
		public void setVectorData(MemoryStream ms) {
			_vectorData = ms.ToArray();
		}

		public byte[] getVectorData() {
			return _vectorData;
		}
		public ResourceUsage getResources(){
			return _resources;
		}
		public override void computeDimensions(FRenderingContext rc, FOExternalGraphic word) {
		}
		public void setResourceUsage(ResourceUsage usage) {
			_resources = usage;
		}
		public void setNestedImages(ExtendedList<object> nested) {
			_nested_images = nested;
		}
		public ExtendedList<object> getNestedImages() {
			return _nested_images;
		}
	}
