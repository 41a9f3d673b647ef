/*
 * Converts PNG bytes into a FlateDecode LogicalImage and, for some depths, a soft-mask
 * LogicalImage. Load decodes the bytes once to read bits per pixel and set dimensions, then picks
 * a branch. Non-interlaced 24-bit images reuse the original IDAT data. The other handled depths
 * are decoded to Rgb24, re-encoded by MakeParserFromStream as plain 8-bit RGB PNG and parsed for
 * the new IDAT data. For 64, 48, 32 and 16 bits per pixel, alpha bytes from an Rgba32 decode go to
 * SMask_ImageLoader, and any resulting mask is attached to the colour image and listed after it.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.PixelFormats;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.logical;
using ibex4.renderer;
using System.IO;
using ibex4.exceptions;

namespace ibex4.imageloaders.neutral
{
    internal class PNGImageLoader_Neutral : BaseImageLoader_Neutral
    {
        /// <summary>
        /// The colour image filled by Load; it is the first entry of every non-empty list returned,
        /// with any mask after it.
        /// </summary>
        protected LogicalImage m_logicalImage = new LogicalImagePNG();

        public PNGImageLoader_Neutral(byte[] memory, string fileName) : base(memory, fileName)
        {
        }

        public static bool supports(in IImageFormat format)
        {
            return format is PngFormat;
        }

        /// <summary>
        /// Re-encodes the decoded pixels as an 8-bit RGB PNG with no interlacing and no row
        /// filters, so the IDAT data the parser collects matches the three-component, eight-bit
        /// format the caller declares. The memory stream is disposed before return, and the parser
        /// receives a copy of its bytes.
        /// </summary>
        private static PNGParser MakeParserFromStream(SixLabors.ImageSharp.Image<Rgb24> image, string fileName)
        {
            using (MemoryStream us = new MemoryStream())
            {
                PngEncoder pngenc = new PngEncoder
                {
                    CompressionLevel = PngCompressionLevel.DefaultCompression,
                    InterlaceMethod = PngInterlaceMode.None,
                    BitDepth = PngBitDepth.Bit8,
                    ColorType = PngColorType.Rgb,
                    FilterMethod = PngFilterMethod.None
                };

                image.SaveAsPng(us, pngenc);
                us.Position = 0;

                return new PNGParser(us.ToArray(), fileName);
            }
        }

        public override ExtendedList<LogicalImage> Load(FRenderingContext rc, ObjectWithAttributes containing_fo, bool convertPNGToJPEG, int selectedPage)
        {
            ExtendedList<LogicalImage> l = new ExtendedList<LogicalImage>();

            // This decode is used only for its pixel size and bits per pixel; the branches decode
            // the bytes again with fixed pixel types.
            using (var image = SixLabors.ImageSharp.Image.Load(m_data))
            {
                if (image == null)
                {
                    return l;
                }
                // Dimensions come from this first decode, before any re-encoding, and no branch
                // changes them.
                setDimensionsOnImage(image, m_logicalImage);

                PNGParser parser;
                byte[] data;

                // 64 and 48 bits per pixel are sixteen-bit-per-channel layouts; they are reduced
                // to 8-bit Rgb24 for colour, while a separate Rgba32 decode supplies the alpha.
                if (image.PixelType.BitsPerPixel == 64 || image.PixelType.BitsPerPixel == 48)
                {
                    using (var origImage = SixLabors.ImageSharp.Image.Load<Rgba32>(m_data))
                    using (var new_image = SixLabors.ImageSharp.Image.Load<Rgb24>(m_data))
                    {
                        parser = MakeParserFromStream(new_image, m_fileName);
                        // Every branch walks the segments before reading idat_segments_in_stream
                        // or the DPI fields.
                        parser.IterateOverSegments();

                        m_logicalImage.setData(parser.idat_segments_in_stream.ToArray());
                        m_logicalImage.compression = ImageCompression.FlateDecode;
                        // The stream holds only RGB, so the format says three components.
                        // The branches at 24, 8 and 16 bits declare three as well.
                        m_logicalImage.setPixelFormat(ImageComponents.Three, ImageBitsPerComponent.Eight);
                        l.Add(m_logicalImage);

                        // Alpha is read from the Rgba32 decode, and a null or empty result leaves
                        // the colour image without a mask.
                        data = getAlphaBytes(origImage);

                        if (data != null && data.Length > 0)
                        {
                            // The mask loader gets the colour image and the DPI read from the
                            // re-encoded PNG; only the first image it returns is used, cast to
                            // LogicalImageSMask, attached to the colour image and appended to the
                            // list.
                            var smaskLoader = new SMask_ImageLoader(m_logicalImage, getFileName(), parser.dpiXaxis, parser.dpiYaxis, data);
                            var maskImages = smaskLoader.Load(rc, containing_fo, false, 1);
                            if (maskImages != null && maskImages.Count > 0)
                            {
                                var li = (LogicalImageSMask)maskImages[0];
                                m_logicalImage.setSMask(li);
                                l.Add(li);
                            }
                        }
                    }
                }
                else if (image.PixelType.BitsPerPixel == 32)
                {
                    using (var origImage = SixLabors.ImageSharp.Image.Load<Rgba32>(m_data))
                    using (var new_image = SixLabors.ImageSharp.Image.Load<Rgb24>(m_data))
                    {
                        PNGParser newParser = MakeParserFromStream(new_image, m_fileName);
                        newParser.IterateOverSegments();

                        m_logicalImage.setData(newParser.idat_segments_in_stream.ToArray());
                        m_logicalImage.compression = ImageCompression.FlateDecode;
                        m_logicalImage.setPixelFormat(ImageComponents.Three, ImageBitsPerComponent.Eight);
                        l.Add(m_logicalImage);

                        data = getAlphaBytes(origImage);

                        if (data != null && data.Length > 0)
                        {
                            var smaskLoader = new SMask_ImageLoader(m_logicalImage, getFileName(), newParser.dpiXaxis, newParser.dpiYaxis, data);
                            var maskImages = smaskLoader.Load(rc, containing_fo, false, 1);
                            if (maskImages != null && maskImages.Count > 0)
                            {
                                var li = (LogicalImageSMask)maskImages[0];
                                m_logicalImage.setSMask(li);
                                l.Add(li);
                            }
                        }
                    }
                }
                else if (image.PixelType.BitsPerPixel == 24)
                {
                    // 24-bit RGB is parsed straight from the original bytes, so its IDAT data can
                    // be reused without a decode and encode round trip.
                    parser = new PNGParser(m_data, m_fileName);
                    parser.IterateOverSegments();

                    // Interlaced data stores rows in passes rather than in order, so it is
                    // re-encoded non-interlaced through MakeParserFromStream instead.
                    if (parser.interlaced)
                    {
                        using (var new_image = SixLabors.ImageSharp.Image.Load<Rgb24>(m_data))
                        {
                            PNGParser new_parser = MakeParserFromStream(new_image, m_fileName);
                            new_parser.IterateOverSegments();
                            m_logicalImage.setData(new_parser.idat_segments_in_stream.ToArray());
                            m_logicalImage.compression = ImageCompression.FlateDecode;
                            m_logicalImage.setPixelFormat(ImageComponents.Three, ImageBitsPerComponent.Eight);
                        }
                    }
                    else
                    {
                        m_logicalImage.setData(parser.idat_segments_in_stream.ToArray());
                        m_logicalImage.compression = ImageCompression.FlateDecode;
                        m_logicalImage.setPixelFormat(ImageComponents.Three, ImageBitsPerComponent.Eight);
                    }
                    l.Add(m_logicalImage);
                }
                else if (image.PixelType.BitsPerPixel == 8)
                {
                    using (var new_image = SixLabors.ImageSharp.Image.Load<Rgb24>(m_data))
                    {
                        PNGParser newParser = MakeParserFromStream(new_image, m_fileName);
                        newParser.IterateOverSegments();
                        m_logicalImage.compression = ImageCompression.FlateDecode;
                        m_logicalImage.setData(newParser.idat_segments_in_stream.ToArray());
                        m_logicalImage.setPixelFormat(ImageComponents.Three, ImageBitsPerComponent.Eight);
                        l.Add(m_logicalImage);
                    }
                }
                else if (image.PixelType.BitsPerPixel == 16)
                {
                    using (var origImage = SixLabors.ImageSharp.Image.Load<Rgba32>(m_data))
                    using (var new_image = SixLabors.ImageSharp.Image.Load<Rgb24>(m_data))
                    {
                        PNGParser new_parser = MakeParserFromStream(new_image, m_fileName);
                        new_parser.IterateOverSegments();
                        m_logicalImage.compression = ImageCompression.FlateDecode;
                        m_logicalImage.setData(new_parser.idat_segments_in_stream.ToArray());
                        m_logicalImage.setPixelFormat(ImageComponents.Three, ImageBitsPerComponent.Eight);
                        l.Add(m_logicalImage);

                        data = getAlphaBytes(origImage);

                        if (data != null && data.Length > 0)
                        {
                            var smaskLoader = new SMask_ImageLoader(m_logicalImage, getFileName(), new_parser.dpiXaxis, new_parser.dpiYaxis, data);
                            var maskImages = smaskLoader.Load(rc, containing_fo, false, 1);
                            if (maskImages != null && maskImages.Count > 0)
                            {
                                var li = (LogicalImageSMask)maskImages[0];
                                m_logicalImage.setSMask(li);
                                l.Add(li);
                            }
                        }
                    }
                }
                else
                {
                    // Any other depth is only logged, and the list returned stays empty.
                    Logger.getLogger().info("Did not handle png " + getFileName() + " with " + image.PixelType.BitsPerPixel + " bits per pixel");
                }
            }
            return l;
        }
    }
}
