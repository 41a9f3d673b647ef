/*
 * Wraps raster image bytes as a PDF image stream object. Creators fill its dictionary and hand it
 * the bytes with setData; getRenderedObjects then gives it an object number and collects any
 * attached objects, such as a palette or soft mask, ahead of itself. writeAsPDF later emits the
 * dictionary and the stream, then releases the bytes.
 */
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.destinations.pdf.primitives;
using ibex4.interfaces;

namespace ibex4.destinations.pdf
{
  class BitmapImageXObject : XObject, IWriteOnce
  {
    int _widthMps;
    int _heightMps;
    /// <summary>
    /// Raw stream bytes, already in the encoding the dictionary's Filter entry declares; null means
    /// an empty stream.
    /// </summary>
    byte[] _data;


    public BitmapImageXObject(FRenderingContext InRc, FPDFObjectNum objNumber) : base(InRc, objNumber)
    {
    }

    public void setData(byte[] d)
    {
      _data = d;
    }

    public int getWidthMps()
    {
      return _widthMps;
    }

    public int getHeightMps()
    {
      return _heightMps;
    }

    protected override bool getUsesFonts()
    {
      return false;
    }

    public override void writeAsPDF(FRenderingContext rc)
    {
      // Length must be added before the map is written because the dictionary is emitted ahead of
      // the stream. Example: 1200 bytes give Length 1200, and null gives 0.
      rc.openObject(getNumber());
      if (_data == null)
      {
        addEntry(Names.LENGTH, new PrimitiveInteger(0));
      }
      else
      {
        addEntry(Names.LENGTH, new PrimitiveInteger(_data.Length));
      }
      rc.startMap();
      writeOutTheEntriesInTheMap(rc);
      rc.endMap();
      rc.startStream();
      if (_data != null)
      {
        rc.writeStreamPotentiallyEncrypted(this, _data);
      }
      rc.endStream();
      rc.closeObject();
      // The bytes are dropped once written, so a second call would write Length 0 and an empty
      // stream.
      _data = null;
    }

    public override ExtendedList<object> getRenderedObjects(FRenderingContext rc)
    {
      ExtendedList<object> all_objects = new ExtendedList<object>();

      // Assign an object number for this object if required
      if (getNumber() == 0)
      {
        // Numbering happens here, before RenderedObject is built, so an object still at 0 gets a
        // real number.
        setNumber(rc.getObjectNumberer().getNext());
      }
      if (_additionalObjects != null)
      {
        foreach (object o in _additionalObjects)
        {
          // Only PDFObject entries are numbered and rendered; any other object in the list is
          // skipped.
          if (o is PDFObject)
          {
            PDFObject po = (PDFObject)o;
            if (po.getNumber() == 0)
            {
              po.setNumber(rc.getObjectNumberer().getNext());
            }
            // Attached objects go into the list before this image, so the indirect references to
            // them already carry their numbers.
            all_objects.add_range(po.getRenderedObjects(rc));
          }
        }
      }
      all_objects.push_back(new RenderedObject(rc, this));
      return all_objects;
    }

    public override void freeSpace()
    {
      if (_additionalObjects != null)
      {
        _additionalObjects = null;
      }
      _data = null;
      base.freeSpace();
    }

    public void setColorSpaceToICCDefaultColorSpace(FRenderingContext rc)
    {
      // Points the ColorSpace entry at the context's shared default color stream instead of naming
      // a device space.
      addEntry(Names.COLORSPACE, rc.getPrimitiveReferenceToDefaultColorStream());
    }
  }
}
