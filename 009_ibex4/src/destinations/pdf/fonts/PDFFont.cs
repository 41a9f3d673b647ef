/*
 * Base for PDF font dictionaries that sets Type to Font and links the dictionary to its logical
 * font. The font's resource name is the logical font's unique name with a leading slash.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.destinations.pdf.fonts;

internal abstract class PDFFont : PDFDictionary, IPhysicalFont, ANamedPDFObject
{
    private ILogicalFont _logical_font;

    public abstract String getBaseFont();

    public PDFFont( ILogicalFont logical )
    {
        _logical_font = logical;
        addEntry( Names.TYPE, Names.FONT );
    }

    public ILogicalFont getLogical()
    {
        return _logical_font;
    }

    public String getNamedPDFObjectName()
    {
        return getUniqueName();
    }

    /// <summary>
    /// A logical name "F1" gives "/F1".
    /// </summary>
    public String getUniqueName()
    {
        return "/" + _logical_font.getUniqueName();
    }

    /// <summary>
    /// Subclasses with dependent objects override this. The base version returns only the font
    /// itself.
    /// </summary>
    public virtual ExtendedList<object> render( FRenderingContext rc )
    {
        ExtendedList<object> objectList = new ExtendedList<object>();
        objectList.push_back( new RenderedObject( rc, this ) );
        return objectList;
    }
}
