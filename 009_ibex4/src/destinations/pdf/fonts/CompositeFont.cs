/*
 * Wraps one CIDFontType2 descendant in a Type0 font dictionary with Identity-H encoding. Letter
 * translation and subsetting pass straight through to the descendant. At render time the
 * descendant's mappings also feed a ToUnicode CMap.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.fonts;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.utils.helpers;

namespace ibex4.destinations.pdf.fonts;

internal class CompositeFont : KernedFont, IWriteableAsPDF, IUnicodeFont
{
    private CMapName _cmapname;
    private ToUnicodeCMap _toUnicodeCMap;

    public CIDFontType2 getDescendant()
    {
        return _descendant;
    }

    private CIDFontType2 _descendant;
    private TTFileInMemory _source;

    public CompositeFont( FRenderingContext rc, FLogicalCompositeFont based )
        : base( based )
    {
        // The descendant is built from the logical composite font's own descendant and carries all
        // glyph and width state.
        _descendant = new( based.getDescendant() );
        _cmapname = new();
        _cmapname._supplement = 0;
        _toUnicodeCMap = new();
        addEntry( Names.TYPE, Names.FONT );
        addEntry( Names.SUBTYPE, Names.TYPE0 );
        addEntry( Names.ENCODING, Names.IDENTITYH );
    }

    public void setTTFFile( TTFileInMemory file )
    {
        _source = file;
        _descendant.setTTFFile( file );
    }

    /// <summary>
    /// Returns the ToUnicode CMap first, then the descendant's objects, then this dictionary.
    /// </summary>
    public override ExtendedList<object> render( FRenderingContext rc )
    {
        ExtendedList<object> objectList = new();
        addEntry( Names.NAME, new Name( getUniqueName() ) );
        String bf = _descendant.getBaseFont();

        addEntry( Names.NAME_BASEFONT, new Name( bf ) ); // no subsetting,

        // Fills the descendant's CIDSystemInfo from the shared CMapName before any of the objects
        // are written.
        _descendant.updateCmapName( rc, _cmapname );
        setNumberIfZero( rc.getObjectNumberer() );
        _toUnicodeCMap.setNumberIfZero( rc.getObjectNumberer() );
        // The CMap content is built from the mappings gathered by translate, so text translated
        // after render is not reflected in it.
        _toUnicodeCMap.createContent( rc, _descendant.getMappings(), _cmapname );
        addEntry( Names.TOUNICODE, new IndirectReference( _toUnicodeCMap ) ); // not the same as the one in CIDFontsType2. formality.

        // a single member array...
        PrimitiveArrayExpandable df = new();
        df.add( new IndirectReference( _descendant ) );
        addEntry( Names.DESCENDANTFONTS, df );

        objectList.Add( new RenderedObject( rc, _toUnicodeCMap ) );

        ListHelper.addAll( objectList, _descendant.render( rc ) );
        objectList.Add( new RenderedObject( rc, this ) );
        return objectList;
    }

    public override String getBaseFont()
    {
        return _descendant.getBaseFont();
    }

    public int translate( FLetter letter )
    {
        return _descendant.translate( letter );
    }

    /// <summary>
    /// Uses the source set by setTTFFile, so that call must come first.
    /// </summary>
    public void subset( ObjectNumberer on )
    {
        _descendant.subset( on, _source );
    }

    public TTFileInMemory getSource()
    {
        return _source;
    }
}
