/*
 * Renders a soft mask as a grayscale image XObject. Interpolation is switched off on the mask
 * before addBasicElements reads it, and DeviceGray replaces the usual color-space step.
 */
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;
using ibex4.imageloaders;
using ibex4.destinations.pdf.primitives;

namespace ibex4.destinations.pdf
{
  class ImageXObjectCreator_SMask : ImageXObjectCreator
  {
    public BitmapImageXObject create(FRenderingContext rc, LogicalImageSMask image)
    {
      BitmapImageXObject xo = new BitmapImageXObject(rc, new FPDFObjectNum(0));
      image.setInterpolate(false);
      addBasicElements(rc, xo, image);
      xo.addEntry(Names.COLORSPACE, Names.DEVICEGRAY);
      return xo;
    }
  }
}
