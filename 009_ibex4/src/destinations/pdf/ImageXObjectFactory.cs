/*
 * Chooses the XObject creator by image type. JPEG, PNG, GIF and BMP get raster creators, and
 * Vector images are cast to VectorImage for the form creator. Any other type returns null, so
 * callers must handle a null result. The private constructor means only the static create method
 * is used.
 */
using ibex4.renderer;
using ibex4.imageloaders;
using ibex4.logical;

namespace ibex4.destinations.pdf
{
  class ImageXObjectFactory
  {
    private ImageXObjectFactory()
    {
    }

          public static XObject create(FRenderingContext rc, LogicalImage image)
		{


			if( image.type == ImageType.Jpeg )
			{
				return new ImageXObjectCreatorJPEG().create(rc, image);
			}
			else if( image.type == ImageType.Png )
			{
				return new ImageXObjectCreatorPNG().create(rc, image);
			}
			else if( image.type == ImageType.Gif )
			{
				return new ImageXObjectCreatorGIF().create(rc, image);
			}
			else if( image.type == ImageType.Bmp )
			{
				return new ImageXObjectCreatorBMP().create(rc, image);
			}
			else if (image.type == ImageType.Vector)
			{
				return new ImageXObjectCreatorVector().create(rc, (VectorImage)image);
			}
			return null;
		}


  }
}
