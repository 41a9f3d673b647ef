/*
 * Decodes BMP data through ImageSharp as 24-bit RGB, dropping any alpha, into one Flate-compressed
 * LogicalImage with three 8-bit components. Load decodes and disposes the image, postLoad fills
 * the LogicalImage made in the constructor, and Load returns it as a one-element list.
 */
using ibex4.constants;
using ibex4.destinations.pdf;

using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.logical;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Bmp;
using SixLabors.ImageSharp.PixelFormats;

namespace ibex4.imageloaders.neutral
{
    ///<summary>Read a BMP Image</summary>
    class BMPImageLoader_Neutral : BaseImageLoader_Neutral
    {
        public BMPImageLoader_Neutral(byte[] stream, string fileName) : base(stream, fileName)
        {
            var type = ImageType.Bmp;
            m_logicalImage = new LogicalImage(in type);
        }

        /// <summary>
        /// Created once per loader, so every Load call refills and returns this same instance.
        /// </summary>
        protected LogicalImage m_logicalImage;

        public static bool supports(in IImageFormat format)
        {
            return (format is BmpFormat);
        }

		public override ExtendedList<LogicalImage> Load(FRenderingContext rc, ObjectWithAttributes containing_fo, bool convertPNGToJPEG, int selectedPage)
        {
            using (var image = SixLabors.ImageSharp.Image.Load<Rgb24>(m_data))
            {
                postLoad(image);
            }

			ExtendedList<LogicalImage> images = new ExtendedList<LogicalImage>();
			images.Add(m_logicalImage);
			return images;
        }

        /// <summary>
        /// Sets dimensions from the image metadata, then packs the pixels as R, G, B rows and
        /// compresses them; a 10x10 bitmap gives 300 bytes before compression.
        /// </summary>
        protected virtual void postLoad(SixLabors.ImageSharp.Image<Rgb24> image)
        {
            setDimensionsOnImage(image, m_logicalImage);

            byte[] rgb = getRGBBytes(image);
            rgb = Flate.compress(rgb);
            m_logicalImage.compression = ImageCompression.FlateDecode;
            m_logicalImage.setData(rgb);

            m_logicalImage.setPixelFormat(ImageComponents.Three, ImageBitsPerComponent.Eight);	//bits per component in DeviceRGB colorspace
        }
	}
}
