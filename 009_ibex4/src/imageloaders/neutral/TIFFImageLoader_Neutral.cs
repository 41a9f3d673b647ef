using System;
using System.IO;
using ibex4.constants;
using ibex4.destinations.pdf;

using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.logical;
using ibex4.renderer;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Formats.Tiff;
using SixLabors.ImageSharp.PixelFormats;
using System.Numerics;

namespace ibex4.imageloaders.neutral
{
	/// <summary> Loader for the TIFF image file format.
	/// </summary>
	class TIFFImageLoader_Neutral : BaseImageLoader_Neutral
	{
		private static readonly byte[] II = { (byte)0x49, (byte)0x49 };
		private static readonly byte[] MM = { (byte)0x4d, (byte)0x4d };

        // the first (zeroth) page of the TIFF is what is typically the most interesting to users. It's page index 0.
        public const int FIRST_PAGE_INDEX = 0;

        public TIFFImageLoader_Neutral(byte[] data, string fileName) : base(data, fileName) { }

        public static bool Supports(in IImageFormat format)
        {
            return (format is TiffFormat);
        }

        /// <summary>
        /// Re-encodes the chosen TIFF page as PNG, then hands the bytes to the PNG or JPEG loader.
        /// Returns null if the page cannot be extracted or conversion throws.
        /// </summary>
        public override ExtendedList<LogicalImage> Load(FRenderingContext rc, ObjectWithAttributes containing_fo, bool convertPNGToJPEG, int selectedPage)
        {
			bool convertTIFFToPNG = !rc.Settings.TIFFAsJPEGNotPNG;
            try
			{
                using (var image = Image.Load(m_data))
                {
                    // A 32-bit pixel type is taken to mean transparency, which forces PNG whatever
                    // the JPEG setting says.
                    if (image.PixelType.BitsPerPixel == 32)
                        convertTIFFToPNG = true;    // always use PNG when we have transparency, since JPEG doesn't support it (AFP doesn't either!)

                    // Test for dummy page variable, and set page correctly
                    int page = FIRST_PAGE_INDEX;
                    var frames = image.Frames;
                    var countPages = frames.Count;

                    // selectedPage counts from 1. If it is larger than the page count, page 0 is
                    // used with a warning. A selectedPage of 0 would make page -1, which the
                    // CloneFrame catch turns into a null result.
                    if (countPages < selectedPage)
                        Logger.getLogger().warning("cannot access page " + selectedPage + " in image, image only has " + countPages + " pages");
                    else
                        page = selectedPage - 1;

                    Image selectedFrame = null;
                    try
                    {
                        selectedFrame = frames.CloneFrame(page);
                    }
                    catch (Exception e)
					{
						Logger.getLogger().warning("exception extracting frame from " + getFileName() + ", " + e.Message);
						return null;
					}

                    var bos = new MemoryStream();
                    // Encodes as 8-bit RGB, with alpha kept for 32-bit pixel types so any
                    // transparency in the frame is carried into the re-encoded PNG.
                    var pngEncoder = new PngEncoder()
                    {
                        CompressionLevel = PngCompressionLevel.Level6,
                        InterlaceMethod = PngInterlaceMode.None,
                        BitDepth = PngBitDepth.Bit8,
                        ColorType = image.PixelType.BitsPerPixel == 32 ? PngColorType.RgbWithAlpha : PngColorType.Rgb,
                        FilterMethod = PngFilterMethod.None,
                    };
                    selectedFrame.SaveAsPng(bos, pngEncoder);
                    // m_data is replaced by the PNG bytes, so after this point the loader no
                    // longer holds the original TIFF.
                    m_data = bos.ToArray();

                    BaseImageLoader_Neutral loader = null;

                    if (convertTIFFToPNG)
                    {
                        // convert to PNG
                        loader = new PNGImageLoader_Neutral(m_data, "");
                    }
                    else
                    {
                        loader = new JPEGImageLoader_Neutral(m_data, "");
                    }
                    // The re-encoded PNG has one page, so page 0 and no JPEG conversion are passed
                    // to the inner loader.
                    return loader.Load(rc, containing_fo, false, 0);
                }
            }
            catch (Exception te)
			{
				Logger.getLogger().warning("Failed to convert image", te);
			}

			return null;
		}
    }
}
