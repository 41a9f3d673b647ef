/*
 * JPEG color layouts: RGB, CMYK, luminance, or YCbCr with 4:4:4, 4:2:0 or other sampling.
 */
namespace ibex4.imageloaders.neutral
{
    enum EIbexJpegColorType { RGB, CMYK, YCbCrRatio444, YCbCrRatio420, YCbCrRatioOther, Luminance }
}
