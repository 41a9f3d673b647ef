/*
 * Converts GIF data into a Flate-compressed 24-bit RGB LogicalImage, and adds a soft mask when any
 * decoded pixel is not fully opaque. Load first checks whether ImageSharp decodes the data at 32
 * bits per pixel. If so, it decodes again as RGBA, may smooth the image by resampling, splits
 * colour from alpha with the base-class helpers and builds the mask through SMask_ImageLoader.
 * Otherwise, or when that path throws inside its guarded block, it decodes again as Rgb24 and
 * returns only the colour image.
 */
using System;
using ibex4.constants;
using ibex4.destinations.pdf;
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.logical;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;
using System.Runtime.CompilerServices;
using ibex4.logging;
using SixLabors.ImageSharp.Processing;

namespace ibex4.imageloaders.neutral
{
    /// <summary> 
    /// Loader for the GIF file format.
    /// Only the first frame of multiframe GIF's is used.
    /// </summary>
    class GIFImageLoader_Neutral : BaseImageLoader_Neutral
    {
        public GIFImageLoader_Neutral(byte[] stream, String fileName) : base(stream, fileName)
        {
            var type = ImageType.Gif;
            m_logicalImage = new LogicalImage(in type);
        }

        /// <summary>
        /// One instance per loader. Every Load call refills it, including the fallback after a
        /// partly completed transparent path.
        /// </summary>
        private LogicalImage m_logicalImage;

        public static bool supports(in IImageFormat format)
        {
            return (format is GifFormat);
        }

        /// <summary>
        /// Scales the image up by the configured expansion factor and back to its original size in
        /// place: a 100x50 image with factor 3 goes to 300x150 and returns to 100x50 with resampled
        /// pixels. Factors below 2, a null image or a null context leave the image untouched.
        /// </summary>
        private void ResampleImageToReduceArtifacts(FRenderingContext rc, SixLabors.ImageSharp.Image<Rgba32> image)
        {
            if (image == null || rc == null || rc.Settings.GIFResamplingExpansionFactor < 2)
                return;

            int width = image.Width;
            int height = image.Height;

            var resizeOptions = new ResizeOptions();
            resizeOptions.Size = new Size(width * rc.Settings.GIFResamplingExpansionFactor, height * rc.Settings.GIFResamplingExpansionFactor);

            image.Mutate(i => i.Resize(resizeOptions));
            resizeOptions.Size = new Size(width, height);
            image.Mutate(i => i.Resize(resizeOptions));
        }

        public override ExtendedList<LogicalImage> Load(FRenderingContext rc, ObjectWithAttributes containing_fo, bool convertPNGToJPEG, int selectedPage)
        {
            // try to load as plain old 24bit + alpha image first
            using (var image = SixLabors.ImageSharp.Image.Load(m_data))
            {
                // Only a 32-bit decoded pixel type takes the transparency path; other GIFs go
                // straight to the Rgb24 decode below.
                if (image.PixelType.BitsPerPixel == 32)
                {
                    using (var argbimage = SixLabors.ImageSharp.Image.Load<Rgba32>(m_data))
                    {
                        // Resampling is skipped unless both sides exceed 8 pixels, so a 9x8 image
                        // is left as it is.
                        if (argbimage.Width > 8 && argbimage.Height > 8)
                        {
                            // increase size and resample to smooth out dithering, remove artifacts
                            ResampleImageToReduceArtifacts(rc, argbimage);
                        }

                        // Resolution comes from the first decoded image's metadata. Exceptions
                        // from this call, from the resampling or from getRGBBytes fall outside the
                        // try below and propagate out of Load instead of reaching the Rgb24
                        // fallback.
                        setDimensionsOnImage(image, m_logicalImage);

                        byte[] rgb = this.getRGBBytes(argbimage);
                        try
                        {
                            // If compression throws IndexOutOfRangeException, the raw RGB bytes
                            // are stored and the compression field is not set here.
                            try
                            {
                                rgb = Flate.compress(rgb);
                                m_logicalImage.compression = ImageCompression.FlateDecode;
                            }
                            catch (System.IndexOutOfRangeException)
                            {
                            }

                            m_logicalImage.setData(rgb);

                            m_logicalImage.setPixelFormat(ImageComponents.Three, ImageBitsPerComponent.Eight);	//bits per component in DeviceRGB colorspace

                            ExtendedList<LogicalImage> images = new ExtendedList<LogicalImage>();
                            images.Add(m_logicalImage);

                            // now process alpha channel for transparency
                            byte[] alphaBytes = getAlphaBytes(argbimage);
                            if (alphaBytes != null && alphaBytes.Length > 0)
                            {
                                // A single alpha byte below 255 is enough to need a mask; a fully
                                // opaque image returns only the colour image.
                                bool opaque = true;
                                for (int y = 0; y < alphaBytes.Length; y++)
                                {
                                    if (alphaBytes[y] != 255)
                                    {
                                        opaque = false;
                                        break;
                                    }
                                }

                                if (!opaque)
                                {
                                    // The same DPI value is passed for both axes, and
                                    // GetHorizontalDPI derives it from the vertical resolution.
                                    var horizontalDPI = (int)BaseImageLoader_Neutral.GetHorizontalDPI(image);
                                    var soft_mask_source = new SMask_ImageLoader(m_logicalImage, getFileName(), horizontalDPI, horizontalDPI, alphaBytes);

                                    ExtendedList<LogicalImage> softMasks = soft_mask_source.Load(rc, containing_fo, false, 1);  // only has one page

                                    if (softMasks != null && softMasks.Count > 0)
                                    {
                                        // it has already been compressed, and it's now an SMask
                                        LogicalImageSMask msk = (LogicalImageSMask)softMasks[0];
                                        m_logicalImage.setSMask(msk);
                                        // The mask follows the colour image in the returned list
                                        // and is also linked to it through setSMask.
                                        images.Add(msk);
                                    }
                                }
                            }

                            return images;
                        }
                        catch (Exception te)
                        {
                            // Any exception here abandons the transparent path, is logged, and
                            // control continues to the Rgb24 decode below, which overwrites the
                            // data and pixel format.
                            Logger.getLogger().info("Could not convert transparent GIF image to PNG: " + te.Message);
                        }
                    }
                }
            }

            // it's not an image with transparency, so load it as a mere 24bit image (alpha ignored)
            using (var image = SixLabors.ImageSharp.Image.Load<Rgb24>(m_data))
            {
                // This path never resamples and keeps no alpha.
                setDimensionsOnImage(image, m_logicalImage);

                byte[] rgb = this.getRGBBytes(image);
                try
                {
                    rgb = Flate.compress(rgb);
                    m_logicalImage.compression = ImageCompression.FlateDecode;
                }

                catch (System.IndexOutOfRangeException)
                {
                }

                m_logicalImage.setData(rgb);

                m_logicalImage.setPixelFormat(ImageComponents.Three, ImageBitsPerComponent.Eight);	//bits per component in DeviceRGB colorspace
            }

            ExtendedList<LogicalImage> images1 = new ExtendedList<LogicalImage>();
            images1.Add(m_logicalImage);
            return images1;
        }
    }
}
