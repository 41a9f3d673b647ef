/*
 * Builds a PDF FontDescriptor dictionary through setters that each add one entry. On render it can
 * also number the attached embedded font file, reference it and write it.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.renderer;

namespace ibex4.destinations.pdf.fonts;

internal class FontDescriptor : PDFDictionary
{
    private EmbeddedFontFile _embeddedFile;

    public FontDescriptor()
    : base( default( FPDFObjectNum ) )
    {
        addEntry( Names.TYPE, Names.FONTDESCRIPTOR );
    }

    public FontDescriptor( FPDFObjectNum InNumber )
    : base( InNumber )
    {
        addEntry( Names.TYPE, Names.FONTDESCRIPTOR );
    }

    public void setAscent( int n )
    {
        addEntry( new Name( "Ascent" ), new PrimitiveInteger( n ) );
    }

    /// <summary>
    /// The value is written as given, so callers pass descent as a negative number.
    /// </summary>
    public void setDescent( int n )
    {
        // -ve is below the baseline..
        addEntry( Names.DESCENT, new PrimitiveInteger( n ) );
    }

    public void setFontName( Name s )
    {
        // A null name is written as "unknown", so the FontName entry is always present.
        if ( s is null )
        {
            s = new Name( "unknown" );
        }

        addEntry( Names.FONTNAME, s );
    }

    public void setCapHeight( int n )
    {
        addEntry( Names.CAPHEIGHT, new PrimitiveInteger( n ) );
    }

    public void setBBox( int[] values )
    {
        addEntry( Names.NAME_FONTBBOX, new PrimitiveArrayOfInts( values ) );
    }

    public void setItalicAngle( float d )
    {
        addEntry( Names.NAME_ITALICANGLE, new PrimitiveInteger( d ) );
    }

    public void setFlags( int n )
    {
        addEntry( Names.FLAGS, new PrimitiveInteger( n ) );
    }

    public void setStemV( int n )
    {
        addEntry( Names.NAME_STEMV, new PrimitiveInteger( n ) );
    }

    public void setFontFile( EmbeddedFontFile file )
    {
        _embeddedFile = file;
    }

    /// <summary>
    /// Returns this descriptor first and then, when TrueType embedding is enabled and a file is
    /// attached, the embedded file.
    /// </summary>
    public ExtendedList<object> render( FRenderingContext rc )
    {
        ExtendedList<object> objectList = new ExtendedList<object>();
        if ( getNumber() == 0 )
        {
            setNumber( rc.getNext() );
        }

        if ( rc.Settings.EmbedTrueTypeFonts )
        {
            if ( _embeddedFile is not null && _embeddedFile.getNumber() == 0 )
            {
                _embeddedFile.setNumber( rc.getNext() );
            }

            if ( _embeddedFile is not null )
            {
                // The key is FontFile2 or FontFile depending on the subclass of the attached file.
                addEntry( _embeddedFile.getPDFNameKey(), new IndirectReference( _embeddedFile ) );
            }
        }

        objectList.Add( new RenderedObject( rc, this ) );
        if ( rc.Settings.EmbedTrueTypeFonts && _embeddedFile is not null )
        {
            objectList.Add( new RenderedObject( rc, _embeddedFile ) );
        }

        return objectList;
    }
}
