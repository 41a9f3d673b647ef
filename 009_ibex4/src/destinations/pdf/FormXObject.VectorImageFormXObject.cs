/*
 * A form XObject for vector image content that reports no font use, so the font-collection step in
 * FormXObject.writeAsPDF is skipped. It can still hand an externally set font collection to
 * callers through getFonts. getRenderedObjects gives numbers on demand to itself and to every
 * PDFObject among its additional objects, and places those objects' rendered lists before its own
 * entry. freeSpace drops the fonts and resource usage before the base cleanup.
 */
using ibex4.collections;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.destinations.pdf;

internal class VectorImageFormXObject : FormXObject, IEnumerateUsedFonts, IWriteOnce
{
    private UsedFontCollection? _usedFonts;

    private int _heightMps = 1;
    private int _widthMps = 1;

    public VectorImageFormXObject(FRenderingContext InRc) : base(InRc, new FPDFObjectNum(0))
    {
    }

    protected override bool getUsesFonts()
    {
        return false;
    }

    public int getHeightMps()
    {
        return _heightMps;
    }

    public int getWidthMps()
    {
        return _widthMps;
    }

    public override ExtendedList<object> getRenderedObjects(FRenderingContext rc)
    {
        ExtendedList<object> returnMe = new ExtendedList<object>();
        // A number of 0 means none has been given yet, so a number is taken only once.
        if (getNumber() == 0)
        {
            setNumber(rc.getObjectNumberer().getNext());
        }

        if (_additionalObjects != null)
        {
            foreach (Object o in _additionalObjects)
            {
                if (o is PDFObject)
                {
                    PDFObject po = (PDFObject)o;

                    if (po.getNumber() == 0)
                    {
                        po.setNumber(rc.getObjectNumberer().getNext());
                    }

                    // Each nested object's rendered list is flattened into this one ahead of this
                    // object's own entry, which comes last.
                    returnMe.add_range(po.getRenderedObjects(rc));
                }
            }
        }

        returnMe.push_back(new RenderedObject(rc, this));


        return returnMe;
    }


    public void setUsedFonts(UsedFontCollection used)
    {
        _usedFonts = used;
    }

    public void getFonts(FRenderingContext rc, ExtendedMap<object, object> putHere)
    {
        if (_usedFonts == null)
        {
            return;
        }

        // Copies every key and value pair of the stored collection into the caller's map; nothing
        // is copied when no collection has been set.
        foreach (var a in _usedFonts.getMap())
        {
            object key = a.Key;

            object value = a.Value;


            putHere.Add(key, value);
        }
    }

    public override void freeSpace()
    {
        _usedFonts = null;
        _resources = null;
        base.freeSpace();
    }
}
