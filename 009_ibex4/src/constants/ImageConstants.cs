using ibex4;

namespace ibex4.constants {
    /// <summary>
    /// A setting of -1 means "use the image's own resolution". Any other value is taken as the
    /// sampling step, so 2 reads every second pixel.
    /// </summary>
    internal class ImageConstants {

	    /// <summary>
	    ///     This constant is used when subsampling an image.  The USE_IMAGE_DPI setting will force
        ///     the renderer to use the resolution of the image to decide how large its subsample representation.
        ///     In other words, the thinner the separation between dots and the larger the image, the 
        ///     more likely that a USE_IMAGE_DPI setting will trigger subsampling.  
        ///     
        ///     A setting of anything besides USE_IMAGE_DPI will cause the constant to be used as the sampling rate.
        ///     For instance, a setting of "2" or "5" (i.e., USE_IMAGE_DPI => -1) will cause every nth pixel
        ///     of every mth column to be read, resulting in an n by m configuration.  Smaller integers result
        ///     in a more anti-aliased subsample, while larger integers (up to 10) start yielding sharply delineated
        ///     images.  Images that are smaller than the constant are not sampled.
	    /// </summary>
        public const int USE_IMAGE_DPI = -1;
    }
}
