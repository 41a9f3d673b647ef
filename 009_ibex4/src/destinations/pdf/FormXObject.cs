/*
 * Writes a PDF form XObject. Empty content is replaced by a minimal "BT () ET" stream. Then come
 * the Length and Subtype Form entries, a fixed BBox, and a resources dictionary built from the
 * fonts used (when the subclass says it uses any), an image ProcSet and any ResourceUsage. The
 * dictionary is written next, followed by the content stream, which may be compressed. Font and
 * ProcSet entries are added only when absent, so repeat writes reuse them. freeSpace sets the
 * resources dictionary to null, and writeAsPDF uses it without a check, so writing must happen
 * first.
 */
using ibex4.constants;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.helpers;

namespace ibex4.destinations.pdf;

internal abstract class FormXObject : XObject
{
    private ResourcesDictionary _resourcesDictionary = new();

    /// <summary>
    /// Optional; when set, addResourcesFromResourceUsage lets it add its entries to the resources
    /// dictionary during writeAsPDF.
    /// </summary>
    protected ResourceUsage? _resources;
    protected string? _fontName;
    protected float _fontSize;

    public FormXObject(FRenderingContext InRc, FPDFObjectNum number) : base(InRc, number)
    {
    }

    public void setResourceUsage(ResourceUsage usage)
    {
        _resources = usage;
    }

    public ResourcesDictionary getResourcesDictionary()
    {
        return _resourcesDictionary;
    }

    public void setFontName(string s)
    {
        _fontName = s;
    }

    public void setFontSize(float s)
    {
        _fontSize = s;
    }

    public void addResourcesFromResourceUsage(FRenderingContext rc, ResourcesDictionary rd)
    {
        _resources?.updateDictionary(rc, rd);
    }

    public override void writeAsPDF(FRenderingContext rc)
    {
        if (_content == null || _content.Length == 0)
        {
            _content = new MemoryStream();
            ByteHelper.write(_content, "BT () ET");
        }

        rc.openObject(getNumber());
        addEntry(Names.LENGTH, new PrimitiveInteger(_content.Length));

        addEntry(Names.SUBTYPE, Names.FORM);

        // A fixed box from -20000 to 20000 on each axis is used instead of a measured one; content
        // outside it is clipped when the form is drawn.
        PrimitiveArrayExpandable bbox = new PrimitiveArrayExpandable();
        bbox.add(new PrimitiveInteger(-20000));
        bbox.add(new PrimitiveInteger(-20000));
        bbox.add(new PrimitiveInteger(20000));
        bbox.add(new PrimitiveInteger(20000));

        addEntry(Names.BBOX, bbox);

        if (getUsesFonts())
        {
            UsedFontCollection usedFonts = new UsedFontCollection();
            // Collects the fonts this object reports. The dictionary entry is created only when at
            // least one was found, and those fonts are also queued as objects to write.
            usedFonts.addFontsUsedByObject(rc, this);

            if (!usedFonts.isEmpty())
            {
                if (!_resourcesDictionary.contains(Names.FONT))
                {
                    _resourcesDictionary.addEntry(Names.FONT,
                        usedFonts.makeDictionary(rc));
                }
                usedFonts.writeUnwrittenFontsToObjectList(rc);
            }
        }

        if (!_resourcesDictionary.contains(Names.PROCSET))
        {
            ProcSet procSet = _resourcesDictionary.getProcSet();
            procSet.add(Names.IMAGEB);
            procSet.add(Names.IMAGEC);
            procSet.add(Names.IMAGEI);
            if (!procSet.isEmpty())
            {
                _resourcesDictionary.addEntry(Names.PROCSET, procSet);
            }
        }

        addResourcesFromResourceUsage(rc, _resourcesDictionary);

        // Resources are attached only once, and only when the dictionary has at least one entry.
        if (!contains(Names.RESOURCES) && !_resourcesDictionary.getIsEmpty())
        {
            addEntry(Names.RESOURCES, _resourcesDictionary);
        }

        byte[] inp = compressIfNeeded(rc, this, _content);
        rc.startMap();
        writeOutTheEntriesInTheMap(rc);
        rc.endMap();

        if (_content != null)
        {
            rc.startStream();
            rc.writeStreamPotentiallyEncrypted(this, inp);
            rc.endStream();
        }

        rc.closeObject();
    }

    public override void freeSpace()
    {
        _resourcesDictionary = null;

        base.freeSpace();
    }
}
