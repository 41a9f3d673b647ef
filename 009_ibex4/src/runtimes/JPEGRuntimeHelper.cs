/*
 * ImageSharp helpers for JPEG images. They read the colour type recorded in an image's JPEG
 * metadata, map it to EIbexJpegColorType, and build an RGB JpegEncoder at a chosen quality. None
 * of them change the image; they only inspect metadata or create new encoder objects.
 */
using ibex4.imageloaders.neutral;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Metadata;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using System;

namespace ibex4.runtimes
{
    internal class JPEGRuntimeHelper
    {
        /// <summary>
        /// Writes the runtime type of the recorded colour type to the console. It prints nothing
        /// for a null image or null metadata, and just 'type=' when no colour type is recorded,
        /// because the null-conditional gives null.
        /// </summary>
        internal static void PrintType(SixLabors.ImageSharp.Image image)
        {
            if (image != null)
            {
                if (image.Metadata != null)
                {
                    var d = image.Metadata.GetJpegMetadata().ColorType;
                    Console.WriteLine("type=" + d?.GetType().ToString());
                }
            }
        }
        /// <summary>
        /// True only when JPEG metadata exists and records Luminance; a null image, null metadata,
        /// null JPEG metadata or any other colour type returns false.
        /// </summary>
        internal static bool IsOneBitLuminance(SixLabors.ImageSharp.Image image)
        {
            if (image == null) return false;
            if (image.Metadata == null) return false;
            JpegMetadata jpeg = image.Metadata.GetJpegMetadata();
            if (jpeg == null) return false;

            SixLabors.ImageSharp.Formats.Jpeg.JpegColorType? colorType = jpeg.ColorType;

            return (colorType == SixLabors.ImageSharp.Formats.Jpeg.JpegColorType.Luminance);
        }

        /// <summary>
        /// Forces RGB output whatever the source's recorded colour type, so a greyscale or CMYK
        /// source is written as an RGB JPEG at the given quality.
        /// </summary>
        internal static JpegEncoder MakeEncoderRGB(int InQuality)
        {
            JpegEncoder jpegEncoder = new JpegEncoder();
            jpegEncoder.Quality = InQuality;
            jpegEncoder.ColorType = SixLabors.ImageSharp.Formats.Jpeg.JpegColorType.Rgb;
            return jpegEncoder;
        }

        /// <summary>
        /// Returns complex as true with the matching EIbexJpegColorType when the metadata records
        /// one of the listed colour types, and (false, RGB) otherwise. Example: a CMYK JPEG yields
        /// (true, CMYK), while a null colour type or plain Rgb yields (false, RGB).
        /// </summary>
        internal static (bool complex, EIbexJpegColorType colorType) GetComplexJPEGColorType(Image image)
        {
            // A missing image or missing metadata is treated like an ordinary RGB image rather
            // than as an error.
            if ((image == null) || (image.Metadata == null)) return (false, EIbexJpegColorType.RGB);
            SixLabors.ImageSharp.Formats.Jpeg.JpegColorType? colorType = image.Metadata.GetJpegMetadata().ColorType;
            if (colorType != null)
            {
                if (colorType == SixLabors.ImageSharp.Formats.Jpeg.JpegColorType.Luminance)
                {
                    return (true, EIbexJpegColorType.Luminance);
                }

                if (colorType == SixLabors.ImageSharp.Formats.Jpeg.JpegColorType.Cmyk)
                {
                    return (true, EIbexJpegColorType.CMYK);
                }

                if (colorType == SixLabors.ImageSharp.Formats.Jpeg.JpegColorType.YCbCrRatio444)
                {
                    return (true, EIbexJpegColorType.YCbCrRatio444);
                }

                if (colorType == SixLabors.ImageSharp.Formats.Jpeg.JpegColorType.YCbCrRatio420)
                {
                    return (true, EIbexJpegColorType.YCbCrRatio420);
                }

                // The three remaining YCbCr subsampling ratios are folded into one value, so
                // callers cannot tell 4:2:2, 4:1:1 and 4:1:0 apart.
                if ((colorType == SixLabors.ImageSharp.Formats.Jpeg.JpegColorType.YCbCrRatio422) ||
                    (colorType == SixLabors.ImageSharp.Formats.Jpeg.JpegColorType.YCbCrRatio411) ||
                    (colorType == SixLabors.ImageSharp.Formats.Jpeg.JpegColorType.YCbCrRatio410))
                {
                    // Archaic JPEG
                    return (true, EIbexJpegColorType.YCbCrRatioOther);
                }

            }
            return (false, EIbexJpegColorType.RGB);
        }

    }
}
