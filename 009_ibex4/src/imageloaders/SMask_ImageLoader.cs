using ibex4.renderer;
using ibex4.utils.security;
using ibex4.io;
using ibex4.logical;
using ibex4.constants;
using ibex4.utils;
using ibex4.exceptions;
using ibex4.logging;
using ibex4.utils.helpers;
using ibex4.formattingobjects;
using ibex4.destinations.pdf;

namespace ibex4.imageloaders;
/// <summary>
/// Builds the soft-mask image that carries a parent image's alpha channel: one 8-bit component per
/// pixel, the parent's pixel size and DPI, and Flate-compressed data. It reads no file; the alpha
/// bytes arrive through the constructor.
/// </summary>
class SMask_ImageLoader : BaseImageLoader {
		LogicalImageSMask m_logicalImage;
		LogicalImage m_parent_image;
		int m_parent_dpi_y_axis = 0;
		int m_parent_dpi_x_axis = 0;

		/// <summary>
		/// Gives the base null data and appends "shadow" to the name, so the mask has a file name
		/// distinct from its parent's.
		/// </summary>
		public SMask_ImageLoader(LogicalImage parent_image, string fileName, int parent_dps_x, int parent_dps_y, byte[] raw_alpha_bytes)
			: base(null, fileName + "shadow"){
			m_parent_image = parent_image;
			m_parent_dpi_x_axis = parent_dps_x;
			m_parent_dpi_y_axis = parent_dps_y;
			m_raw_alpha_bytes = raw_alpha_bytes;
		}

		public override ExtendedList<LogicalImage> Load(FRenderingContext rc, ObjectWithAttributes  containing_fo, bool convertPNGToJPEG, int selectedPage) {
			// Without alpha bytes, no mask is produced.
			if (m_raw_alpha_bytes == null) {
				return null;
			}
			m_logicalImage = new LogicalImageSMask();
			//the logical size is the same as its parent image
			m_logicalImage.setHeightPixels(m_parent_image.height, m_parent_dpi_y_axis);
			m_logicalImage.setWidthPixels(m_parent_image.width, m_parent_dpi_x_axis);

					m_logicalImage.setPixelFormat(ImageComponents.One, ImageBitsPerComponent.Eight);
					m_logicalImage.setData(Flate.compress(m_raw_alpha_bytes));
				m_logicalImage.compression = ImageCompression.FlateDecode;
			return new ExtendedList<LogicalImage> { m_logicalImage };
		}
	}
