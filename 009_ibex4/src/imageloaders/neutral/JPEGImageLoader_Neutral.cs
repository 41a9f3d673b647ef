/*
 * Turns JPEG bytes into one LogicalImage whose data is embedded as DCT-compressed JPEG. Load calls
 * postLoad, which decodes the bytes to pick a pixel type and component count, then hands the
 * decoded image to Process. Process may first rotate and re-encode by EXIF orientation, replacing
 * the shared m_data. It then chooses by colour type: CMYK and luminance images keep the bytes as
 * they are, and RGB images above the configured DPI are downsampled and re-encoded. Any other type
 * is re-encoded or kept depending on a setting, and every Load call repeats this work on the same
 * m_image.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Metadata.Profiles.Icc;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.Processing.Processors.Transforms;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.logical;
using ibex4.renderer;
using ibex4.runtimes;
using System;
using System.IO;

namespace ibex4.imageloaders.neutral
{
    internal class JPEGImageLoader_Neutral : VariableQualityImageLoader_Neutral
    {
        /// <summary>
        /// The single logical image that Process fills in and Load returns; it is typed as JPEG
        /// when constructed and is reused across calls.
        /// </summary>
        protected LogicalImage m_image;

        public JPEGImageLoader_Neutral(byte[] data, string fileName) : base(data, fileName)
        {
            m_image = new LogicalImage(ImageType.Jpeg);
        }

        public static bool supports(in IImageFormat format)
        {
            return format is JpegFormat;
        }

        /// <summary>
        /// Classifies the colour model that decides how Process embeds the image, and a missing
        /// metadata object defaults to RGB. When an ICC profile with a header is present, only a
        /// CMYK data colour space changes the answer, and any other profile space gives RGB without
        /// asking the helper. Only when there is no usable profile does JPEGRuntimeHelper inspect
        /// the image, and its colour type is used only when it reports the case as complex.
        /// </summary>
        internal EIbexJpegColorType GetJpegType(SixLabors.ImageSharp.Image image)
        {

            if (image.Metadata == null)
            {
                return EIbexJpegColorType.RGB;
            }

            if (image.Metadata.IccProfile != null && image.Metadata.IccProfile.Header != null)
            {
                if (image.Metadata.IccProfile.Header.DataColorSpace == IccColorSpaceType.Cmyk)
                {
                    return EIbexJpegColorType.CMYK;
                }
            }
            else
            {
                var complexColorType = JPEGRuntimeHelper.GetComplexJPEGColorType(image);
                if (complexColorType.complex)
                {
                    return complexColorType.colorType;
                }
            }
            return EIbexJpegColorType.RGB;

        }

        /// <summary>
        /// Reads the EXIF Orientation tag, returning 0 when the image, its metadata, the EXIF
        /// profile or the tag is missing, so 0 means no orientation information. A short-typed tag
        /// is read directly; any other data type goes through Convert.ToUInt16.
        /// </summary>
        private static ushort GetExifOrientation<T>(SixLabors.ImageSharp.Image<T> source)
            where T : unmanaged, IPixel<T>
        {
            if (source == null || source.Metadata == null || source.Metadata.ExifProfile == null)
            {
                return 0;
            }

            var exifProfile = source.Metadata.ExifProfile;
            ushort val = 0;

            var value = exifProfile.GetValue(SixLabors.ImageSharp.Metadata.Profiles.Exif.ExifTag.Orientation);
            if (value == null)
            {
                return 0;
            }

            if (value.DataType == SixLabors.ImageSharp.Metadata.Profiles.Exif.ExifDataType.Short)
            {
                val = value.Value;
            }
            else
            {
                val = Convert.ToUInt16(value.Value);
            }
            return val;
        }

        internal void Process<PixelForm>(FRenderingContext rc, SixLabors.ImageSharp.Image<PixelForm> image, ImageComponents imageComponents, ImageBitsPerComponent imageBitsPerComponent)
            where PixelForm : unmanaged, IPixel<PixelForm>
        {
            /*
             * https://docs.oracle.com/javase/7/docs/api/javax/imageio/metadata/doc-files/jpeg_metadata.html
             */
            bool reencodedRGB = false;
            // When the settings say to ignore EXIF orientation, this whole step is skipped and the
            // original bytes and component count are used.
            if (!rc.Settings.ExifIgnoreOrientation)
            {
                var exif_orientation = GetExifOrientation(image);
                // Orientation 1 is the normal upright EXIF value, so only values other than 0 and
                // 1 cause rotation and re-encoding.
                if (exif_orientation != 0 && exif_orientation != 1)
                {
                    // JPEG ORIENTATION FIX - used to handle JPEGS created by digital cameras.
                    image.Mutate(x => { x.AutoOrient(); });
                    // AutoOrient has rotated the pixels, so the bytes are re-encoded and m_data is
                    // replaced; every later branch that embeds m_data therefore uses the upright
                    // image.
                    using (var ms = new MemoryStream())
                    {
                        var jpegMetadata = image.Metadata.GetJpegMetadata();

                        // A multiplier at or near zero would give quality zero, so it is replaced
                        // by 0.5 and written back into the settings, where later images also see
                        // it. Example: original quality 90 with multiplier 0.5 encodes at quality
                        // 45.
                        if (rc.Settings.ExifQualityMultiplier < 0.0001f)
                        {
                            rc.Settings.ExifQualityMultiplier = 0.5f;
                        }
                        var encoder = JPEGRuntimeHelper.MakeEncoderRGB((int)(rc.Settings.ExifQualityMultiplier * jpegMetadata.Quality));
                        image.SaveAsJpeg(ms, encoder);
                        m_data = ms.ToArray();
                        reencodedRGB = true;
                        // The re-encoded stream is treated as three-component RGB, overriding the
                        // count from postLoad, which is four for 32-bit input.
                        imageComponents = ImageComponents.Three;
                    }
                }
            }

            // Dimensions are taken after any rotation, so a 90-degree orientation gives swapped
            // width and height here.
            setDimensionsOnImage(image, m_image);

            EIbexJpegColorType jpeg_type = GetJpegType(image);
            // Once re-encoded, the stream is treated as RGB whatever the source metadata reported,
            // so the detected type is overridden.
            if (reencodedRGB)
            {
                jpeg_type = EIbexJpegColorType.RGB;
            }

            // CMYK and luminance JPEGs are embedded unchanged with no resolution check; only the
            // CMYK branch sets the cmyk flag.
            if (jpeg_type == EIbexJpegColorType.CMYK)
            {
                m_image.setPixelFormat(in imageComponents, in imageBitsPerComponent);
                m_image.cmyk = true;
                m_image.compression = ImageCompression.DCTDecode;
                m_image.setData(in m_data);
                return;
            }

            if (jpeg_type == EIbexJpegColorType.Luminance)
            {
                m_image.setPixelFormat(in imageComponents, in imageBitsPerComponent);
                m_image.cmyk = false;
                m_image.compression = ImageCompression.DCTDecode;
                m_image.setData(in m_data);
                return;
            }

            // A limit of -1 is treated as no limit, and only the horizontal resolution is compared
            // against it.
            int max_resolution = getDPI();
            double this_resolution = BaseImageLoader_Neutral.GetHorizontalDPI(image);

            // RGB at or below the limit keeps its original DCT bytes, so there is no decode and
            // re-encode quality loss.
            if (jpeg_type == EIbexJpegColorType.RGB)
            {
                if (max_resolution == -1 || this_resolution <= max_resolution)
                {
                    m_image.setPixelFormat(in imageComponents, in imageBitsPerComponent);
                    m_image.compression = ImageCompression.DCTDecode;
                    m_image.setData(in m_data);
                    return;
                }
            }

            // Reached only for RGB above the limit: the image is scaled by the limit over its
            // actual DPI and re-encoded at its original quality. Example: a 2000 by 1000 image at
            // 300 DPI with a 150 DPI limit gives scale 0.5 and a 1000 by 500 result.
            if (jpeg_type == EIbexJpegColorType.RGB)
            {
                m_image.setPixelFormat(in imageComponents, in imageBitsPerComponent);
                m_image.compression = ImageCompression.DCTDecode;

                try
                {
                    // I HAVE TO RESAMPLE THE IMAGE, TO DESCREASE IMAGE SIZE.
                    float scale = max_resolution / (float)this_resolution;
                    int newWidth = (int)(image.Width * scale);
                    int newHeight = (int)(image.Height * scale);
                    ResizeOptions r = new ResizeOptions
                    {
                        Size = new SixLabors.ImageSharp.Size(newWidth, newHeight),
                        Compand = false,  // LANCZOS3 RESIZER IS GARBAGE FOR PHOTOS.
                        Mode = ResizeMode.Max,
                        Sampler = new BicubicResampler()
                    };
                    image.Mutate(i => { i.Resize(r); });

                    using (var ms = new MemoryStream())
                    {
                        var encoder = JPEGRuntimeHelper.MakeEncoderRGB(image.Metadata.GetJpegMetadata().Quality);
                        // The new JPEG records the limit as its resolution, so its smaller pixel
                        // size and its DPI still describe the same physical size.
                        image.Metadata.HorizontalResolution = max_resolution;
                        image.Metadata.VerticalResolution = max_resolution;
                        image.SaveAsJpeg(ms, encoder);
                        m_image.setData(ms.ToArray());
                        // Width and height change only after a successful encode; on failure the
                        // catch embeds the original bytes, and the dimensions set earlier remain.
                        m_image.width = newWidth;
                        m_image.height = newHeight;
                    }
                }
                catch (Exception e)
                {
                    Logger.getLogger().severe("Exception loading image [" + getFileName() + "] " + e.Message, e);
                    m_image.setData(in m_data);
                }
                return;
            }

            // Reached for any colour type from the helper other than CMYK, luminance or RGB. With
            // ResampleYCbCrImages set, the image is resized to its own size and re-encoded at its
            // original quality; otherwise the bytes are kept as they are.
            try
            {
                if (rc.Settings.ResampleYCbCrImages)
                {
                    ResizeOptions r = new ResizeOptions
                    {
                        Size = new SixLabors.ImageSharp.Size(image.Width, image.Height),
                        Compand = false,  // LANCZOS3 RESIZER IS GARBAGE FOR PHOTOS. OR IS NOT EVEN REGISTERED IN CURRENT VERSION OF IMAGESHARP
                        Mode = ResizeMode.Max,
                        Sampler = new BicubicResampler()
                    };

                    image.Mutate(i => { i.Resize(r); });

                    using (var ms = new MemoryStream())
                    {
                        var encoder = JPEGRuntimeHelper.MakeEncoderRGB(image.Metadata.GetJpegMetadata().Quality);
                        image.SaveAsJpeg(ms, encoder);
                        m_image.setData(ms.ToArray());
                        m_image.setPixelFormat(in imageComponents, in imageBitsPerComponent);
                        m_image.compression = ImageCompression.DCTDecode;
                    }
                }
                else
                {
                    m_image.setData(in m_data);
                    m_image.setPixelFormat(in imageComponents, in imageBitsPerComponent);
                    m_image.compression = ImageCompression.DCTDecode;
                }
            }
            catch (Exception e)
            {
                Logger.getLogger().info("Cannot resample " + this.getFileName());
                Logger.getLogger().severe("Exception loading image [" + getFileName() + "] " + e.Message, e);
            }

        }
        /// <summary>
        /// Each call decodes and processes the bytes again through postLoad and returns the same
        /// m_image as a one-element list; the containing object, PNG-conversion flag and page
        /// number are not used here.
        /// </summary>
        public override ExtendedList<LogicalImage> Load(FRenderingContext rc, ObjectWithAttributes containing_fo, bool convertPNGToJPEG, int selectedPage)
        {
            postLoad(rc);

            ExtendedList<LogicalImage> l = new ExtendedList<LogicalImage>
            {
                m_image
            };
            return l;

        }

        static int[] _emptyTypes = new int[256];
        /// <summary>
        /// Decodes once only to read the pixel size, then decodes again with an explicit pixel type
        /// for Process. 32 bits per pixel is loaded as Rgba32 with four components; everything else
        /// is loaded as Rgb24, with one component when the helper reports one-bit luminance and
        /// three otherwise.
        /// </summary>
        protected virtual void postLoad(FRenderingContext rc)
        {
            using (var original_image = SixLabors.ImageSharp.Image.Load(m_data))
            {
                if (original_image.PixelType.BitsPerPixel == 32)  // rgba
                {
                    using (var image = SixLabors.ImageSharp.Image.Load<Rgba32>(m_data))
                    {
                        Process(rc, image, ImageComponents.Four, ImageBitsPerComponent.Eight);
                    }
                }
                else
                {
                    var format_jpeg = original_image.Metadata.GetJpegMetadata();

                    // exporting as luminance.
                    if (JPEGRuntimeHelper.IsOneBitLuminance(original_image))
                    {
                        using (var image = SixLabors.ImageSharp.Image.Load<SixLabors.ImageSharp.PixelFormats.Rgb24>(m_data))
                        {
                            Process(rc, image, ImageComponents.One, ImageBitsPerComponent.Eight);
                        }
                    }
                    else
                    {
                        using (var image = SixLabors.ImageSharp.Image.Load<SixLabors.ImageSharp.PixelFormats.Rgb24>(m_data))
                        {
                            Process(rc, image, ImageComponents.Three, ImageBitsPerComponent.Eight);
                        }
                    }
                }
            }
        }
    }
}
