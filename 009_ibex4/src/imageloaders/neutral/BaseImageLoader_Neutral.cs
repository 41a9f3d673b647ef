/*
 * Chooses an image loader from the content of a byte buffer and supplies helpers shared by the
 * loaders: converting ImageSharp resolution metadata to dots per inch, and flattening a decoded
 * frame into packed RGB or alpha byte arrays. createLoader detects the format with ImageSharp and
 * picks the matching PNG, GIF, BMP, JPEG or TIFF loader. It tries SVG only when no raster format
 * is detected. Subclass Load methods then decode their data and call setDimensionsOnImage and
 * getRGBBytes or getAlphaBytes on the decoded image.
 */
using ibex4.logical;
using ibex4.renderer;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Metadata;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Formats.Bmp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Formats.Tiff;
using SixLabors.ImageSharp.Formats.Webp;

namespace ibex4.imageloaders.neutral
{
    /// <summary>
    /// Base functionality for image loaders.
    /// </summary>
    abstract class BaseImageLoader_Neutral : BaseImageLoader
    {
        public BaseImageLoader_Neutral(byte[] data, string fileName) : base(data, fileName) { }

        /// <summary>
        /// Returns null when no loader applies. That includes a format ImageSharp recognises but
        /// none of the five checks accept, because the SVG test is reached only when detection gave
        /// no format. The DPI argument goes only to loaders derived from
        /// VariableQualityImageLoader_Neutral, and rc and lastMimeType are used only by the SVG
        /// test.
        /// </summary>
        public static BaseImageLoader createLoader(in FRenderingContext rc, in byte[] memory, in string fileName, in string lastMimeType, in int userSpecifiedDPI)
        {
            BaseImageLoader l = null;
            IImageFormat format = null;
            try
            {
                format = Image.DetectFormat(memory);
            }
            catch (SixLabors.ImageSharp.InvalidImageContentException)
            { 
                // getting ready to drop through to SVG check below
            }
            catch (SixLabors.ImageSharp.UnknownImageFormatException)
            {
                // getting ready to drop through to SVG check below
            }

            if (format != null)
            {
                if (PNGImageLoader_Neutral.supports(format))
                    l = new PNGImageLoader_Neutral(memory, fileName);
                else if (GIFImageLoader_Neutral.supports(format))
                    l = new GIFImageLoader_Neutral(memory, fileName);
                else if (BMPImageLoader_Neutral.supports(format))
                    l = new BMPImageLoader_Neutral(memory, fileName);
                else if (JPEGImageLoader_Neutral.supports(format))
                    l = new JPEGImageLoader_Neutral(memory, fileName);
                else if (TIFFImageLoader_Neutral.Supports(format))
                        l = new TIFFImageLoader_Neutral(memory, fileName);
            }
			else if (SVGImageLoader50.supports(rc, fileName, memory, lastMimeType)) 
			{
                l = new SVGImageLoader50(memory, fileName);
            }

            if (l is VariableQualityImageLoader_Neutral)
            {
                (l as VariableQualityImageLoader_Neutral).setDPI(userSpecifiedDPI);
            }

            return l;
        }

        
        //added for AFP
        public void setDimensionsOnImage(SixLabors.ImageSharp.Image image, LogicalImage destination)
        {
            // factor converts the metadata resolution to dots per inch: 118.11 pixels per
            // centimetre times 2.54 gives 300, and 11811 pixels per metre divided by 39.3701 gives
            // about 300.
            double factor = 1.0f;
			switch (image.Metadata.ResolutionUnits)
			{
				case PixelResolutionUnit.PixelsPerInch:
					factor = 1.0f;
					break;
				case PixelResolutionUnit.PixelsPerCentimeter:
					factor = 2.54;
					break;
				case PixelResolutionUnit.PixelsPerMeter:
					factor = (1.0 / 39.3701);
					break;
				// For aspect-ratio or unknown units, the vertical resolution is scaled to exactly
				// 96 DPI and the horizontal one keeps its ratio to it: vertical 2 and horizontal 1
				// give 96 and 48 DPI. A vertical value of 1 yields 96 through either branch.
				case PixelResolutionUnit.AspectRatio:
                default:
                    if (image.Metadata.VerticalResolution == 1.0)
                        factor = 96.0;
                    else
                        factor = (96.0 / image.Metadata.VerticalResolution);
                    break;
			}

            // Each axis gets its own pixel count and its own DPI, so non-square pixels keep
            // different horizontal and vertical values.
            destination.setHeightPixels(image.Height, image.Metadata.VerticalResolution * factor);
            destination.setWidthPixels(image.Width, image.Metadata.HorizontalResolution * factor);
        }

        /// <summary>
        /// Uses the same unit conversion as setDimensionsOnImage but returns the converted
        /// VerticalResolution, so for aspect-ratio or unknown units the result is always 96.
        /// </summary>
        public static double GetHorizontalDPI(SixLabors.ImageSharp.Image image)
        {
            double factor = 1.0f;
            switch (image.Metadata.ResolutionUnits)
            {
                case PixelResolutionUnit.PixelsPerInch:
                    factor = 1.0f;
                    break;
                case PixelResolutionUnit.PixelsPerCentimeter:
                    factor = 2.54;
                    break;
                case PixelResolutionUnit.PixelsPerMeter:
                    factor = (1.0 / 39.3701);
                    break;
                case PixelResolutionUnit.AspectRatio:
                default:
                    if (image.Metadata.VerticalResolution == 1.0)
                        factor = 96.0;
                    else
                        factor = (96.0 / image.Metadata.VerticalResolution);
                    break;
            }

            return (image.Metadata.VerticalResolution * factor);
        }

        /// <summary>
        /// Packs only the root frame, row by row from the top, at three bytes per pixel in R, G, B
        /// order with no row padding: a 4x2 image gives 24 bytes. A null image returns null.
        /// </summary>
        protected byte[] getRGBBytes(SixLabors.ImageSharp.Image<Rgb24> image)
        {
            if (image == null)
                return null;

            byte[] bytes = new byte[image.Width * image.Height * 3];
            int off = 0;

            var buffer = image.Frames.RootFrame.PixelBuffer;
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    var pixel = buffer[x, y];
                    bytes[off++] = pixel.R;
                    bytes[off++] = pixel.G;
                    bytes[off++] = pixel.B;
                }
            }

            return bytes;
        }

        /// <summary>
        /// Writes one byte per pixel in the same row-major order as getRGBBytes, so index i here is
        /// the alpha of the pixel whose colour starts at index 3*i there.
        /// </summary>
        protected byte[] getAlphaBytes(SixLabors.ImageSharp.Image<Rgba32> image)
        {
            if (image == null)
                return null;

            byte[] bytes = new byte[image.Width * image.Height];
            int offset = 0;

            var buffer = image.Frames.RootFrame.PixelBuffer;
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    var pixel = buffer[x, y];
                    bytes[offset++] = pixel.A;
                }
            }

            return bytes;
        }

        /// <summary>
        /// Same layout as the Rgb24 overload. The alpha channel is dropped here and read separately
        /// through getAlphaBytes.
        /// </summary>
        protected byte[] getRGBBytes(SixLabors.ImageSharp.Image<Rgba32> image)
        {
            if (image == null)
                return null;

            byte[] bytes = new byte[image.Width * image.Height * 3];
            int off = 0;

            var buffer = image.Frames.RootFrame.PixelBuffer;
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    var pixel = buffer[x, y];
                    bytes[off] = pixel.R;
                    ++off;
                    bytes[off++] = pixel.G;
                    bytes[off++] = pixel.B;
                }
            }

            return bytes;
        }
    }
}
