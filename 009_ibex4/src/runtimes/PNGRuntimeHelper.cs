/*
 * Builds ImageSharp PNG encoders with a fixed colour type, either three-channel RGB or RGB with
 * alpha. Each call returns a new encoder and leaves compression and other settings at their
 * defaults.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.ColorSpaces.Conversion;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Metadata;
using SixLabors.ImageSharp.Processing.Processors.Quantization;

namespace ibex4.runtimes
{
    internal class PNGRuntimeHelper
    {
        /// <summary>
        /// Output from this encoder has no alpha channel, so transparent pixels lose their
        /// transparency; MakeEncoderRGBA keeps it.
        /// </summary>
        internal static SixLabors.ImageSharp.Formats.Png.PngEncoder MakeEncoderRGB()
        {
                SixLabors.ImageSharp.Formats.Png.PngEncoder pngEncoder = new SixLabors.ImageSharp.Formats.Png.PngEncoder();
                pngEncoder.ColorType = SixLabors.ImageSharp.Formats.Png.PngColorType.Rgb;
                return pngEncoder;
        }

        internal static SixLabors.ImageSharp.Formats.Png.PngEncoder MakeEncoderRGBA()
        {
                SixLabors.ImageSharp.Formats.Png.PngEncoder pngEncoder = new SixLabors.ImageSharp.Formats.Png.PngEncoder();
                pngEncoder.ColorType = SixLabors.ImageSharp.Formats.Png.PngColorType.RgbWithAlpha;
                return pngEncoder;
        }
    }
}
