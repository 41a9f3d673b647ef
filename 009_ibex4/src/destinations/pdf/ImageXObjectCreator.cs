/*
 * Shared steps for turning a LogicalImage into image XObject dictionary entries. Each per-format
 * subclass creates a BitmapImageXObject and calls addBasicElements, then addColorSpace, and
 * optionally writeSMask. addBasicElements writes Type, Subtype, the optional Interpolate and Alt,
 * the masks, the size, BitsPerComponent and Filter, and passes the image bytes to setData.
 * Palettes and soft masks become separate objects attached with addAdditionalObject.
 * BitmapImageXObject.getRenderedObjects numbers and emits them with the image.
 */
using ibex4.constants;
using ibex4.destinations;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.logging;
using ibex4.imageloaders;
using ibex4.renderer;
using ibex4.destinations.pdf.primitives;

namespace ibex4.destinations.pdf
{
  abstract class ImageXObjectCreator
  {
    private const int RED_MIN = 0;
    private const int RED_MAX = 1;
    private const int GREEN_MIN = 2;
    private const int GREEN_MAX = 3;
    private const int BLUE_MIN = 4;
    private const int BLUE_MAX = 5;

    private const int C_MIN = 0;
    private const int C_MAX = 1;
    private const int M_MIN = 2;
    private const int M_MAX = 3;
    private const int Y_MIN = 4;
    private const int Y_MAX = 5;
    private const int K_MIN = 6;
    private const int K_MAX = 7;

    /// <summary>
    /// Writes a color-key Mask array of min/max pairs, one pair per component, and only for 8-bit
    /// images. A max below its min is raised to that min on the mask object itself. Example: redMin
    /// 10, redMax 5 writes 10 10 for red.
    /// </summary>
    void addColorMask(BitmapImageXObject xo, LogicalImage image, ImageBitsPerComponent bitsPer)
    {
      if( image.hasColorMask() )
      {
        ImageMask mask = image.getColorMask();
        
        if (bitsPer != ImageBitsPerComponent.Eight )
				{
					Logger.getLogger().warning("image does not have 8 bits per pixel, cannot use mask");
					return;
				}

        if (mask is ImageMaskRGB)
				{
					ImageMaskRGB m = (ImageMaskRGB)mask;
          int[] values = new int[6];
          if (m.redMax < m.redMin)
          {
            m.redMax = m.redMin;
          }
          values[RED_MIN] = m.redMin;
          values[RED_MAX] = m.redMax;
          if (m.greenMax < m.greenMin)
          {
            m.greenMax = m.greenMin;
          }
          values[GREEN_MIN] = m.greenMin;
          values[GREEN_MAX] = m.greenMax;
          if (m.blueMax < m.blueMin)
          {
            m.blueMax = m.blueMin;
          }
          values[BLUE_MIN] = m.blueMin;
          values[BLUE_MAX] = m.blueMax;


          PrimitiveArrayOfInts maskPrimitiveArray = new PrimitiveArrayOfInts(values);
          xo.addEntry(Names.MASK, maskPrimitiveArray);
				}
				else if (mask is ImageMaskCMYK)
				{
          ImageMaskCMYK m = (ImageMaskCMYK)mask;
          int[] values = new int[8];
          m.c_max = System.Math.Max(m.c_max, m.c_min);
          m.m_max = System.Math.Max(m.m_max, m.m_min);
          m.y_max = System.Math.Max(m.y_max, m.y_min);
          m.k_max = System.Math.Max(m.k_max, m.k_min);
          values[C_MIN] = m.c_min;
          values[C_MAX] = m.c_max;
          values[M_MIN] = m.m_min;
          values[M_MAX] = m.m_max;
          values[Y_MIN] = m.y_min;
          values[Y_MAX] = m.y_max;
          values[K_MIN] = m.k_min;
          values[K_MAX] = m.k_max;
          PrimitiveArrayOfInts maskPrimitiveArray = new PrimitiveArrayOfInts(values);
          xo.addEntry(Names.MASK, maskPrimitiveArray);
        }
      }
    }
    
    /// <summary>
    /// Writes a two-value Mask range from the alpha mask's min and max, under the same 8-bit rule
    /// as the color mask.
    /// </summary>
    void addAlphaMask(BitmapImageXObject xo, LogicalImage image, in ImageBitsPerComponent bitsPer)
    {
      if (image.getHasAlphaMask())
      {
        AlphaMask alpha_mask = image.getAlphaMask();
        if (bitsPer != ImageBitsPerComponent.Eight)
        {
          Logger.getLogger().warning("image does not have 8 bits per pixel, cannot use mask");
          return;
        }
        PrimitiveArrayOfInts PrimitiveArrayOfInts = new PrimitiveArrayOfInts(new int[] { alpha_mask.min, alpha_mask.max });
        xo.addEntry(Names.MASK, PrimitiveArrayOfInts);
      }
    }

    /// <summary>
    /// Builds the array Indexed, DeviceRGB, the map-size value and a reference to an
    /// ImageColorSpace stream that carries the palette bytes. The map-size value is written as the
    /// high-index entry exactly as getMapSize returns it.
    /// </summary>
    protected void addIndexedColorSpace(FRenderingContext rc, BitmapImageXObject xo, LogicalImage image)
    {
      int map_size_one_minus = image.getMapSize();

      PrimitiveArrayExpandable sequenceThatRepresentsTheIndex = new PrimitiveArrayExpandable();
      ImageColorSpace imageColorSpace = new ImageColorSpace();

      sequenceThatRepresentsTheIndex.add(Names.INDEXED);
      sequenceThatRepresentsTheIndex.add(Names.DEVICERGB);
      sequenceThatRepresentsTheIndex.add(new PrimitiveInteger(map_size_one_minus));
      sequenceThatRepresentsTheIndex.add(new IndirectReference(imageColorSpace));
      if(image.paletteColorData != null)
      {
        imageColorSpace.append(image.paletteColorData);
      }
      xo.addEntry(Names.COLORSPACE, sequenceThatRepresentsTheIndex);
      // Attaching the palette stream means it is numbered and rendered along with the image that
      // references it.
      xo.addAdditionalObject(imageColorSpace);
	}

    protected void addNonIndexedColorSpace(FRenderingContext rc, BitmapImageXObject xo, LogicalImage image)
    {
      if( image.cmyk )
      {
        // A Decode pair of 1 0 maps each of the four components inversely; for example, a sample
        // of 0 decodes to full ink.
        PrimitiveArrayOfInts fromOnetoZero = new PrimitiveArrayOfInts(new int[] { 1, 0, 1, 0, 1, 0, 1, 0 });
        xo.addEntry(Names.DECODE, fromOnetoZero);
        xo.addEntry(Names.COLORSPACE, Names.DEVICECMYK);
      }
      else if( image.components == ImageComponents.One )
      {
          xo.addEntry(Names.COLORSPACE, Names.DEVICEGRAY);
      }
      else
      {
        // Images that are neither CMYK nor single-component get the shared ICC default color
        // space.
        xo.setColorSpaceToICCDefaultColorSpace(rc);
      }
    }

    protected void addColorSpace(FRenderingContext rc, BitmapImageXObject xo, LogicalImage image)
    {
      if (image.indexed)
      {
        addIndexedColorSpace(rc, xo, image);
      }
      else
      {
        addNonIndexedColorSpace(rc, xo, image);
      }
    }

    /// <summary>
    /// Acts only when producing PDF/UA. An empty or null Alt is replaced, on the image itself, by
    /// the configured default; if that is empty too, no Alt entry is written.
    /// </summary>
    protected void addPDFUAAltString(FRenderingContext rc, XObject xo, LogicalImage image)
    {
			if (rc.CreatingPDFUA())
			{
          
					// Check for null or an empty <alt/> value
					if (image.Alt == null || image.Alt.Length == 0)
					{
						// If so, use the defaultImageAltValue
            image.Alt = rc.Settings.PDF_UA_DefaultImageAltValue;
          }
					if (image.Alt != null && image.Alt != string.Empty)
					{
						xo.addEntry(Names.ALT, PrimitiveFactory.makeStringUnicode(image.Alt, xo));
					}
			}
    }

    protected void addBasicElements(FRenderingContext rc, BitmapImageXObject xo, LogicalImage image)
		{

      xo.addEntry(Names.TYPE, Names.NAME_XOBJECT);
      xo.addEntry(Names.SUBTYPE, Names.NAME_IMAGE);

			// pdf/a does not allow this
			if( image.getInterpolate() && !rc.CreatingPDFA() && !rc.CreatingPDFX())
			{
        // Interpolate is also left out for PDF/X.
        xo.addEntry(Names.INTERPOLATE, PrimitiveBoolean.True);
      }

      addPDFUAAltString(rc, xo, image);
      addColorMask(xo, image, image.bits);
      addAlphaMask(xo, image, image.bits);

      xo.addEntry(Names.NAME_WIDTH, new PrimitiveInteger(image.width));
      xo.addEntry(Names.NAME_HEIGHT, new PrimitiveInteger(image.height));

      // The enum's integer value is written directly, so each ImageBitsPerComponent value must
      // equal its bit count.
      xo.addEntry(Names.NAME_BITSPERCOMPONENT, new PrimitiveInteger((int)image.bits));

      // Any other compression value adds no Filter, so the data is written as it is.
      if (image.compression == ImageCompression.DCTDecode)
			{
				xo.addEntry(Names.FILTER, Names.DCTDECODE);
			}
			else if (image.compression == ImageCompression.FlateDecode)
			{
        xo.addEntry(Names.FILTER, Names.FLATEDECODE);
			}

      xo.setData(image.getData());
    }

    /// <summary>
    /// Turns the image's soft mask, if any, into its own grayscale XObject. It is numbered before
    /// the SMask reference is built and attached to the image so it is rendered with it.
    /// </summary>
    protected void writeSMask(FRenderingContext rc, LogicalImage image, BitmapImageXObject xo)
    {
      LogicalImageSMask smask = image.getSMask(); // can be null
      if (smask != null)
      {
        PDFDictionaryWithStream smask_xobject = new ImageXObjectCreator_SMask().create(rc, smask);
        if (smask_xobject != null)
        {
          smask_xobject.setNumberIfZero(rc.getObjectNumberer());
          xo.addEntry(Names.SMASK, new IndirectReference(smask_xobject));
          xo.addAdditionalObject(smask_xobject);
        }
      }
    }
  }
}
