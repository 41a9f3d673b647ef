/*
 * Serialises a PDF object to bytes by pushing a memory stream onto the rendering context, letting
 * the object write itself, and popping the stream again. It keeps the bytes, the object number and
 * a file offset that the caller sets later. free drops the bytes, while the number and offset
 * stay.
 */
using System.IO;
using ibex4.renderer;
using ibex4.interfaces;

namespace ibex4.destinations.pdf;

class RenderedObject
{
    FPDFObjectNum _objectNumber;
    byte[]        _content;
    long          _offset;
    bool          _canBeWrittenToFileBeforeEndOfJob;

    public RenderedObject(FRenderingContext mainRC, PDFObject pdfObject)
    {
        // A null object leaves the content null, so getContentSize reports 0.
        if (pdfObject != null)
        {
            // Numbering comes first, so that getNumber returns an assigned number.
            pdfObject.setNumberIfZero(mainRC);
            setObjectNumber(pdfObject.getNumber());

            FRenderingContext rc = mainRC.pushStream(new MemoryStream());

            pdfObject.writeAsPDF(rc);

            // Only stream dictionaries and named extended graphics states are flagged; any other
            // object leaves the flag false.
            if (pdfObject is PDFDictionaryWithStream)
            {
                _canBeWrittenToFileBeforeEndOfJob = true;
            }

            if (pdfObject is NamedExtendedGraphicsState)
            {
                _canBeWrittenToFileBeforeEndOfJob = true;
            }

            _content = rc.toArray();
            mainRC.PopStream();
        }
    }

    void setObjectNumber(FPDFObjectNum n)
    {
        _objectNumber = n;
    }

    public void setOffset(long n)
    {
        _offset = n;
    }

    public byte[] getContent()
    {
        return _content;
    }

    public int getContentSize()
    {
        return (_content != null ? _content.Length : 0);
    }

    public FPDFObjectNum getObjectNumber()
    {
        return _objectNumber;
    }

    public long getOffset()
    {
        return _offset;
    }

    public void free()
    {
        _content = null;
    }

    public bool getCanBeWrittenToFileBeforeEndOfJob()
    {
        return _canBeWrittenToFileBeforeEndOfJob;
    }
}
