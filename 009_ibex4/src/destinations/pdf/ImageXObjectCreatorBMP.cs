/*
 * BMP images get the shared basic entries and a color space, with no soft mask.
 */
using ibex4.renderer;
using ibex4.logical;

namespace ibex4.destinations.pdf
{
  class ImageXObjectCreatorBMP : ImageXObjectCreator
  {
    public BitmapImageXObject create(FRenderingContext rc, LogicalImage image)
    {
      BitmapImageXObject xo = new BitmapImageXObject(rc, new FPDFObjectNum(0));
      addBasicElements(rc, xo, image);
      addColorSpace(rc, xo, image);
      return xo;
    }
  }
}
