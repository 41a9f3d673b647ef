/*
 * Turns a TrueType font into a PDF CIDFontType2 dictionary and tracks which glyphs the document
 * uses. translate is called for each letter and either records the width of the font's own glyph
 * index or, when subsetting, assigns a dense new glyph index through the shared Mappings table.
 * Those mappings later drive makeWidthsObject, the CIDSet built in render, and the glyph selection
 * in subset. updateCmapName must fill the CIDSystemInfo before the dictionary is written. The
 * composite font that owns this object uses the same mappings for its ToUnicode CMap.
 */
using ibex4.collections;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.fonts;
using ibex4.fonts.generated;
using ibex4.fonts.truetype.tables;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.helpers;
using System.Text;

namespace ibex4.destinations.pdf.fonts;

internal class CIDFontType2 : TrueTypeFont, IWriteableAsPDF
{
    private EmbeddedTrueTypeFontFile _embedded;
    private Mappings _mappings;
    /// <summary>
    /// Maps Unicode code points to the source font's glyph indices. It must be set through
    /// setUnicodeToGlyphIndex before translate runs on a font that is not subsetting, because that
    /// path reads it directly.
    /// </summary>
    private ExtendedMap<int, int> _unicodeToGlyphIndex;
    private int _default_width = 500;

    /// <summary>
    /// Filled only when not subsetting. A glyph seen again keeps the width recorded last.
    /// </summary>
    private ExtendedMap<int, int> _usedWidths = new(); // the key is a glyph index

    private TTFileInMemory _source;
    private GlyphMetric[] _metrics;
    private LogicalCIDFontType2 _logical;
    /// <summary>
    /// Read once in the constructor. It decides whether glyph indices are renumbered in translate
    /// and which width layout makeWidthsObject produces.
    /// </summary>
    private bool _subset;
    private CIDSystemInfo _cidSystemInfo = new();

    public CIDFontType2( LogicalCIDFontType2 based )
        : base( based )
    {
        _logical = based;
        _subset = _logical.getShouldSubset();
        addEntry( Names.TYPE, Names.FONT );
        addEntry( Names.SUBTYPE, Names.CIDFONTTYPE2 );
        // When subsetting, translate returns the new glyph indices used by the subset font, so
        // each CID equals its glyph id and the Identity map is enough.
        if ( _subset )
        {
            addEntry( Names.CIDTOGIDMAP, Names.IDENTITY );
        }

        // The dictionary is added empty here and filled later by updateCmapName.
        addEntry( Names.CIDSYSTEMINFO, _cidSystemInfo );
        init();
    }

    /// <summary>
    /// Seeds the table with one entry through add(0, 0) before any letter is translated, so indices
    /// handed out from size() come after it.
    /// </summary>
    private void init()
    {
        _mappings = new Mappings();
        for ( int i = 0 ; i < 1 ; i++ )
        {
            _mappings.add( i, i );
        }
    }

    public void setDefaultWidth( int i )
    {
        _default_width = i;
    }

    /// <summary>
    /// Builds the W array from the widths gathered by translate, in a layout that depends on the
    /// subsetting mode.
    /// </summary>
    public PrimitiveArrayExpandable makeWidthsObject()
    {
        // The subset form is [0 [w0 w1 ...]], giving consecutive CIDs from 0 one width per new
        // index, in iterator order. For example, widths 500, 722 and 278 give [0 [500 722 278]].
        if ( _subset )
        {
            PrimitiveArrayExpandable @out = new();
            PrimitiveArrayExpandable widths = new();
            @out.add( new PrimitiveInteger( 0 ) );
            @out.add( widths );
            System.Collections.IEnumerator it = _mappings.getNewIndexIterator();
            while ( it.MoveNext() )
            {
                int newIndex = IntHelper.intFromObject( it.Current );
                Mapping m = _mappings.getMappingFromNewIndex( newIndex );
                widths.add( new PrimitiveInteger( m.width ) );
            }

            return @out;
        }
        else
        {
            // Each used glyph becomes its own one-glyph range, so glyph 36 of width 722 is written
            // as 36 36 722.
            PrimitiveArrayExpandable top = new();
            foreach ( System.Collections.Generic.KeyValuePair<int, int> entry in _usedWidths )
            {
                int index = IntHelper.intFromObject( entry.Key );
                int width = IntHelper.intFromObject( entry.Value );
                top.add( new PrimitiveInteger( index ) );
                top.add( new PrimitiveInteger( index ) );
                top.add( new PrimitiveInteger( width ) );
            }

            return top;
        }
    }

    /// <summary>
    /// Returns the objects to write in order: an optional CIDSet stream, then this font, then
    /// whatever the descriptor renders.
    /// </summary>
    public override ExtendedList<object> render( FRenderingContext rc )
    {
        ExtendedList<object> objectList = new();
        FontDescriptor fd = getDescriptor();
        addEntry( Names.DW, new PrimitiveInteger( _default_width ) );

        // Both objects are numbered before the indirect reference to the descriptor is added, so
        // the reference has a number to point at.
        setNumberIfZero( rc.getObjectNumberer() );
        fd.setNumberIfZero( rc.getObjectNumberer() );

        addEntry( Names.W, makeWidthsObject() );
        addEntry( Names.FONTDESCRIPTOR, new IndirectReference( getDescriptor() ) );

        fd.addEntry( new Name( "MissingWidth" ), new PrimitiveInteger( 1000 ) );

        fd.setFontName( new Name( getBaseFont() ) );
        // For PDF/A output with subsetting, the CIDSet stream marks each present CID as one bit,
        // most significant bit first.
        if ( rc.CreatingPDFA() && rc.Settings.SubsetFonts )
        {
            PDFDictionaryWithStream cidSet = new( rc.getNext() );
            fd.addEntry( new Name( "CIDSet" ), new IndirectReference( cidSet ) );
            System.IO.MemoryStream content = cidSet.getContent();
            byte[] cidSetBin = new byte[ 8129 ];
            int numGlyphs = 0;
            if ( _mappings != null )
            {
                numGlyphs = _mappings.size();
            }

            // For example, 10 mappings give 1 full byte of 0xff, and byte 1 becomes 0x80 + 0x40 =
            // 0xC0 for the 2 leftover glyphs.
            int numRemainder = numGlyphs % 8;
            int numGlyphsRemaining = ( numGlyphs - numRemainder ) / 8;
            for ( int i = 0 ; i < numGlyphsRemaining ; i++ )
            {
                cidSetBin[ i ] = 0xff;
            }

            int pos = numGlyphsRemaining;
            if ( pos < cidSetBin.Length )
            {
                cidSetBin[ pos ] = 0x00;
                for ( int i = 0 ; i < numRemainder ; i++ )
                {
                    byte mask = ( byte ) ( 0x80 >> i );
                    // The masks for different i never overlap, so adding them gives the same
                    // result as OR.
                    cidSetBin[ pos ] = ( byte ) ( cidSetBin[ pos ] + mask );
                }
            }

            // The whole buffer is written whatever the glyph count, and bytes past the marked ones
            // stay zero.
            content.Write( cidSetBin, 0, cidSetBin.Length );
            objectList.Add( new RenderedObject( rc, cidSet ) );
        }

        objectList.Add( new RenderedObject( rc, this ) );

        ListHelper.addAll( objectList, fd.render( rc ) );
        return objectList;
    }

    public void setGlyphMetrics( GlyphMetric[] metrics )
    {
        _metrics = metrics;
    }

    public void setUnicodeToGlyphIndex( ExtendedMap<int, int> map )
    {
        _unicodeToGlyphIndex = map;
    }

    /// <summary>
    /// Prefixes "SUBSET+" when subsetting, so "Arial" becomes "SUBSET+Arial", then strips hyphens
    /// when TrueType fonts are embedded.
    /// </summary>
    public override void setBaseFont( FRenderingContext rc, string fontName )
    {
        StringBuilder sb = new();
        if ( _subset )
        {
            sb.Append( "SUBSET+" );
        }

        sb.Append( fontName );
        // Font file names for embedded fonts can only be pure ASCII
        // Hyphens usually appear in form submitted fonts as a style separator
        // (e.g. "Century Gothic-Italic")
        // Removing them should produce a valid font name.
        if ( rc.Settings.EmbedTrueTypeFonts )
        {
            for ( int i = 0 ; i < sb.Length ; ++i )
            {
                if ( sb[ i ] == '-' )
                {
                    sb.Remove( i, 1 );
                }
            }
        }

        base.setBaseFont( rc, sb.ToString() );
    }

    /// <summary>
    /// Returns the code that the content stream writes for a letter and records what the later
    /// width and subset steps need.
    /// </summary>
    public int translate( FLetter letter )
    {
        if ( !_subset )
        {
            // A code point missing from the cmap falls back to glyph 0.
            int glyphIndex = 0;
            if ( _unicodeToGlyphIndex.ContainsKey( letter.CodePoint ) )
            {
                glyphIndex = _unicodeToGlyphIndex[ letter.CodePoint ];
            }

            // The width is looked up by code point with glyph index 0 and stored under the glyph
            // index, so two code points sharing a glyph leave the later width.
            int width = _logical.getWidthOf( letter.CodePoint, 0, 1.0f );
            _usedWidths[ glyphIndex ] = width;
            return glyphIndex;
        }

        // if the letter came from the unicode codepoints themselves...
        int newglyph = 0;
        // A letter with code point 0 carries a glyph index directly, so an existing mapping is
        // looked up by that original index instead of by Unicode.
        if ( letter.CodePoint != 0 )
        {
            newglyph = _mappings.getNewIndexFromUnicode( letter.CodePoint );
        }
        else
        {
            newglyph = _mappings.getNewIndexFromOriginalIndex( letter.GlyphIndex );
        }

        // Mappings.NOMAP means no entry exists yet, so a new one is created below.
        if ( newglyph != Mappings.NOMAP )
        {
            return newglyph;
        }

        Mapping m = new Mapping();
        m.unicode = letter.getUnicodeSurrogatedCodePoint();
        // New indices come from the current size, so they run densely in the order letters are
        // first seen.
        m.newGlyphIndex = _mappings.size();
        if ( letter.CodePoint == 0 )
        {
            m.originalGlyphIndex = letter.GlyphIndex;
        }
        else
        {
            // If the code point is not in the cmap, originalGlyphIndex keeps the value that
            // Mapping gives it by default.
            if ( _unicodeToGlyphIndex is not null && _unicodeToGlyphIndex.ContainsKey( letter.getUnicodeSurrogatedCodePoint() ) )
            {
                m.originalGlyphIndex = _unicodeToGlyphIndex[ letter.getUnicodeSurrogatedCodePoint() ];
            }
        }

        m.width = _logical.getWidthOf( letter.getUnicodeSurrogatedCodePoint(), m.originalGlyphIndex, 1.0f );
        _mappings.add( m );
        return m.newGlyphIndex;
    }

    /// <summary>
    /// Builds the embedded font file from the source and the mappings as they stand at the call. It
    /// then attaches the file to the descriptor, which writes it in render.
    /// </summary>
    public void subset( ObjectNumberer on, TTFileInMemory source )
    {
        EmbeddedTrueTypeFontFile etttf = new EmbeddedTrueTypeFontFile();
        if ( _subset )
        {
            etttf.subset( source, _mappings );
        }
        else
        {
            etttf.nosubset( source, _mappings );
        }

        _embedded = etttf;
        getDescriptor().setFontFile( etttf );
    }

    public Mappings getMappings()
    {
        return _mappings;
    }

    public void updateCmapName( FRenderingContext rc, CMapName cmapname )
    {
        // Ordering comes from cmapname and is UCS or Identity depending on the EmbedTrueTypeFonts
        // setting.
        _cidSystemInfo.addEntry( Names.REGISTRY, new PrimitiveString( this, CMapName._registry ) ); // from cmap. no subsetting.
        _cidSystemInfo.addEntry( Names.ORDERING, new PrimitiveString( this, cmapname.getOrdering( rc ) ) ); // from cmap. no subsetting
        _cidSystemInfo.addEntry( Names.SUPPLEMENT, new PrimitiveInteger( cmapname._supplement ) ); // from cmap no subsetting.
    }

    public void setTTFFile( TTFileInMemory file )
    {
        _source = file;
    }
}
