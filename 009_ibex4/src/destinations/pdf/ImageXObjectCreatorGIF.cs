/*
 * GIF images get the shared basic entries and a color space, plus a soft mask when the loader
 * supplied one.
 */
using ibex4.renderer;
using ibex4.logical;

namespace ibex4.destinations.pdf
{
  class ImageXObjectCreatorGIF : ImageXObjectCreator
  {
    public BitmapImageXObject create(FRenderingContext rc, LogicalImage image)
    {
      BitmapImageXObject xo =  new BitmapImageXObject(rc, new FPDFObjectNum(0));
      addBasicElements(rc, xo, image);
      addColorSpace(rc, xo, image);
      writeSMask(rc, image, xo);
      return xo;
    }
  }
}
