/*
 * Stream dictionary that holds the palette bytes for an Indexed color space.
 */
using ibex4.renderer;

namespace ibex4.destinations.pdf
{
  class ImageColorSpace : PDFDictionaryWithStream
  {
    public ImageColorSpace() : base(new FPDFObjectNum(0))
    {
    }
  }
}
