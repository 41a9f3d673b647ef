/*
 * Embeds a whole Type 1 font program, compressed at once with Flate. It reports the Type 1 file's
 * three section lengths alongside the stream length.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.fonts;
using ibex4.renderer;

namespace ibex4.destinations.pdf.fonts;

internal class EmbeddedType1FontFile : EmbeddedFontFile
{
    private Type1FileInMemory _file;

    /// <summary>
    /// Compressing straight away means writeAsPDF always emits Flate data for files set up here.
    /// </summary>
    public void nosubset( Type1FileInMemory file )
    {
        _file = file;
        byte[] data = file.getFontData();
        setTrimmedData( data, data.Length );
        setTrimmed( true );
        compress();
    }

    protected override void addLengthEntries( bool trimmed )
    {
        if ( !trimmed )
        {
            addEntry( Names.LENGTH, new PrimitiveInteger( _rawData.Length ) );
        }
        else
        {
            if ( _compressed )
            {
                addEntry( Names.LENGTH, new PrimitiveInteger( _compressedData.Length ) );
                addEntry( Names.FILTER, Names.FLATEDECODE );
            }
            else
            {
                addEntry( Names.LENGTH, new PrimitiveInteger( _trimmedData.Length ) );
            }
        }

        // Length1 to Length3 come from the Type 1 file's own section lengths, independent of
        // compression.
        if ( _file is not null )
        {
            addEntry( Names.LENGTH1, new PrimitiveInteger( _file.getLength1() ) );
            addEntry( Names.LENGTH2, new PrimitiveInteger( _file.getLength2() ) );
            addEntry( Names.LENGTH3, new PrimitiveInteger( _file.getLength3() ) );
        }
    }

    public override Name getPDFNameKey()
    {
        return Names.FONTFILE;
    }
}
