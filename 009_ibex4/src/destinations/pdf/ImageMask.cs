namespace ibex4.destinations.pdf
{
	// Holding class for the Image Mask - subclasses define the detail
	// There is no corresponding implementation generic for this
	// definition as this set of values as they would refer to the raw
	// image before decoding and will be helped in the PDFImage subclasses
	// There is also no obvious place to hold them so they are all in a pile
	// here.
	internal abstract class ImageMask
	{
	}

	// container for the parameters of the RGB Image Mask
	internal class ImageMaskRGB : ImageMask
	{
		public const int MAX = 255;
		public const int MIN = 0;
		public int redMax;
		public int redMin;
		public int greenMax;
		public int greenMin;
		public int blueMin;
		public int blueMax;
	}

	// container for the parameters of the CMYK Image Mask
	internal class ImageMaskCMYK : ImageMask
	{
		public const int MAX = 255;
		public const int MIN = 0;
		public int c_min;
		public int c_max;
		public int m_min;
		public int m_max;
		public int y_min;
		public int y_max;
		public int k_min;
		public int k_max;
	}

	// container for the parameters of the Alpha Image Mask
	internal class AlphaMask
	{
		// default is fully opaque
		public int min = 255;
		public int max = 255;
	}
}
