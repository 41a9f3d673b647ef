/*
 * JPEG images get the shared basic entries and a color space only; no soft mask is attached.
 */
using ibex4.renderer;
using ibex4.logical;
using ibex4.interfaces;

namespace ibex4.destinations.pdf
{
  class ImageXObjectCreatorJPEG : ImageXObjectCreator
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
