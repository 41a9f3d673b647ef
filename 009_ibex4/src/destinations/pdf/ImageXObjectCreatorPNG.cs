using ibex4.renderer;
using ibex4.logical;
using ibex4.destinations.pdf.primitives;

namespace ibex4.destinations.pdf
{
  class ImageXObjectCreatorPNG : ImageXObjectCreator
  {
    public BitmapImageXObject create(FRenderingContext rc, LogicalImage logicalImage)
    {
      BitmapImageXObject xo = new BitmapImageXObject(rc, new FPDFObjectNum(0));
      // Add the basic information
      addBasicElements(rc, xo, logicalImage);

      // Create and add the image's color space
      addColorSpace(rc, xo, logicalImage);

      // From the Pdf reference, page 303:
      //   While decoding, a PNG filter is applied as per 7.4.4.4 of the PNG specification.
      //   The filter may use parameters specified by the Predictor key. The values of the
      //   Columns and Colors keys are also used in the decoding process.
      FPrimitiveDictionary decodeParms = new FPrimitiveDictionary();
      // Predictor 15 tells the reader that each row carries its own PNG filter byte.
      decodeParms.addEntry(Names.PREDICTOR, new PrimitiveInteger(15));
      decodeParms.addEntry(Names.COLUMNS, new PrimitiveInteger(logicalImage.width));
      decodeParms.addEntry(Names.NAME_BITSPERCOMPONENT, new PrimitiveInteger((int)logicalImage.bits));
      int img_colors;
      // Colors is always 3, so the decode parameters assume three-channel rows.
      img_colors = 3;
      decodeParms.addEntry(Names.COLORS, new PrimitiveInteger(img_colors));
      xo.addEntry(Names.DECODEPARMS, decodeParms);
      writeSMask(rc, logicalImage, xo);
      return xo;
    }
  }
}
