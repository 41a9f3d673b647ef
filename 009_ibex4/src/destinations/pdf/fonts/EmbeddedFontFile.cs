/*
 * Writes an embedded font program as a PDF stream object. Its bytes can be in one of three states:
 * raw as set by setData, trimmed after subsetting or table trimming, or Flate-compressed from the
 * trimmed bytes. writeAsPDF picks the bytes for the current state and, just before writing the
 * dictionary, lets the subclass add Length entries that match them. The TrueType subclass can
 * build a subset through Subsetter, copy the whole file, or rebuild an sfnt that holds only the
 * required tables. The Type 1 subclass is in another file.
 */
using System.Numerics;
using ibex4.destinations.pdf.primitives;
using ibex4.fonts;
using ibex4.fonts.truetype.tables;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.helpers;
using System.IO;

namespace ibex4.destinations.pdf.fonts;

internal abstract class EmbeddedFontFile : PDFDictionary
{
    protected EncryptorRevision2 _encryptor;
    /// <summary>
    /// Once true, writing uses the compressed or trimmed bytes instead of _rawData.
    /// </summary>
    private bool _trimmed;
    protected byte[] _rawData;
    protected byte[] _trimmedData;
    /// <summary>
    /// The trimmed length from before compression, reported as Length1 for TrueType files.
    /// </summary>
    protected int _uncompressedLength;
    protected byte[] _compressedData;
    protected bool _compressed;

    protected abstract void addLengthEntries( bool trimmed );

    public abstract Name getPDFNameKey();

    protected void setTrimmed( bool value )
    {
        _trimmed = value;
    }

    public void setData( byte[] rawData )
    {
        _rawData = rawData;
    }

    public void setEncryptor( EncryptorRevision2 e )
    {
        _encryptor = e;
    }

    /// <summary>
    /// Length entries are added before the map is written so they describe the same bytes the
    /// stream section then emits.
    /// </summary>
    public override void writeAsPDF( FRenderingContext rc )
    {
        rc.openObject( getNumber() );
        addLengthEntries( _trimmed );
        rc.startMap();
        writeOutTheEntriesInTheMap( rc );
        rc.endMap();

        rc.startStream();
        if ( !_trimmed )
        {
            rc.writeStreamPotentiallyEncrypted( this, _rawData );
        }
        else
        {
            if ( _compressed )
            {
                rc.writeStreamPotentiallyEncrypted( this, _compressedData );
            }
            else
            {
                rc.writeStreamPotentiallyEncrypted( this, _trimmedData );
            }
        }

        rc.endStream();
        rc.closeObject();
    }

    /// <summary>
    /// Writes the low 32 bits big-endian, so 0x00012345 becomes 00 01 23 45.
    /// </summary>
    protected void writeLong( MemoryStream os, long n )
    {
        byte[] data = new byte[ 4 ];
        data[ 0 ] = ( byte ) ( ( ( ulong ) n ) >> 24 );
        data[ 1 ] = ( byte ) ( ( ( uint ) n ) >> 16 );
        data[ 2 ] = ( byte ) ( ( ( uint ) n ) >> 8 );
        data[ 3 ] = ( byte ) n;
        ByteHelper.write( os, data );
    }

    /// <summary>
    /// Writes a 16-bit value big-endian, high byte first.
    /// </summary>
    protected void writeShort( MemoryStream os, short n )
    {
        byte[] data = new byte[ 2 ];
        data[ 0 ] = ( byte ) ( ( ( uint ) n ) >> 8 );
        data[ 1 ] = ( byte ) n;
        ByteHelper.write( os, data );
    }

    /// <summary>
    /// Does nothing until the data has been trimmed, and runs only once. It drops the trimmed
    /// bytes, so writing then relies on _compressedData and _uncompressedLength.
    /// </summary>
    public void compress()
    {
        if ( !_trimmed )
        {
            return;
        }

        if ( _compressed )
        {
            return;
        }

        _uncompressedLength = _trimmedData.Length;
        _compressedData = Flate.compress( _trimmedData );
        _trimmedData = null;
        _compressed = true;
    }

    /// <summary>
    /// Keeps only the first len bytes of the buffer.
    /// </summary>
    protected void setTrimmedData( byte[] bytes, int len )
    {
        _trimmedData = new byte[ len ];
        System.Array.Copy( bytes, 0, _trimmedData, 0, len );
    }
}

internal class EmbeddedTrueTypeFontFile : EmbeddedFontFile
{
    public void subset(
        TTFileInMemory file,
        Mappings mappings )
    {
        TTFileInMemory outFile = new TTFileInMemory();

        Subsetter s = new Subsetter();
        // The subsetter writes into outFile and returns the used length; bytes past len in its
        // buffer are discarded.
        int len = s.subset( file, outFile, mappings );
        setTrimmedData( outFile.getData(), len );
        setTrimmed( true );
    }

    /// <summary>
    /// Copies the whole font file unchanged but marks it trimmed, so compress and the trimmed
    /// Length entries apply to it.
    /// </summary>
    public void nosubset(
        TTFileInMemory file,
        Mappings mappings )
    {
        byte[] data = file.getData();
        setTrimmedData( data, data.Length );
        setTrimmed( true );
    }

    /// <summary>
    /// Rebuilds an sfnt from _rawData that holds the seven listed tables plus any of fpgm, cvt and
    /// prep the font has. It writes an offset table, a directory entry per table, then the table
    /// bytes in the same order. setData must have been called first.
    /// </summary>
    public void trim( TTFileInMemory file )
    {
        // only these are required
        ExtendedList<string> @out = new ExtendedList<string>();
        @out.Add( "head" );
        @out.Add( "hhea" );
        @out.Add( "loca" );
        @out.Add( "maxp" );
        @out.Add( "glyf" );
        @out.Add( "hmtx" );
        @out.Add( "cmap" );
        TableDirectoryEntry tbd = file.getTableDirectoryEntry( "fpgm" );
        if ( tbd != null )
        {
            @out.Add( "fpgm" );
        }

        tbd = file.getTableDirectoryEntry( "cvt " );
        if ( tbd != null )
        {
            @out.Add( "cvt " );
        }

        tbd = file.getTableDirectoryEntry( "prep" );
        if ( tbd != null )
        {
            @out.Add( "prep" );
        }

        string[] tags = @out.ToArray();
        try
        {
            MemoryStream sfnt = new MemoryStream();
            MemoryStream mdat = new MemoryStream();
            // compose the 'sfnt'/'offset table' part of the file...
            sfnt.Write( _rawData, 0, 4 ); // the version number, copied from the existing file.

            // With 10 tables, entrySelector is 3, searchRange is 128 and rangeShift is 10*16-128 =
            // 32.
            short n = ( short ) tags.Length;
            writeShort( sfnt, n ); // the number of tables.
            // entrySelector is log2 of the largest power of two not above the table count, and
            // searchRange is that power times 16, the size of a directory entry.
            int entrySelector = BitOperations.Log2( ( uint ) n );
            short searchRange = ( short ) ( ( 1 << entrySelector ) * 16 );
            writeShort( sfnt, searchRange );
            short entrySel = ( short ) entrySelector;
            writeShort( sfnt, entrySel );
            short rangeShift = ( short ) ( n * 16 - searchRange );
            writeShort( sfnt, rangeShift );

            // work out the length of the table directory entries + directory header
            // as we need this to determine the offsets of the tables...
            sfnt.Flush();
            // The header written so far is 12 bytes, so with 10 tables the first table starts at
            // 12 + 160 = 172.
            int offset = ( ( int ) sfnt.Length ) + ( n * 16 );

            // calculate all the table directory entries along with the offsets.
            for ( int i = 0 ; i < tags.Length ; i++ )
            {
                ByteHelper.write( sfnt, tags[ i ] );
                // tableDirectory.
                tbd = file.getTableDirectoryEntry( tags[ i ] );
                if ( tbd == null )
                {
                    Logger.getLogger().severe( "cannot find table in '" + tags[ i ] + "' in TrueType font file" );
                    return;
                }

                // The checksum is copied from the source directory, since the table bytes are
                // copied unchanged.
                writeLong( sfnt, tbd.getChecksum() );

                writeLong( sfnt, offset );

                writeLong( sfnt, tbd.getLength() );

                // now, concatenate the tables themselves.
                offset += tbd.getLength();
                mdat.Write( _rawData, tbd.getOffsetOfTable(), tbd.getLength() );
            }

            sfnt.Flush();
            mdat.Flush();
            _rawData = null;
            System.IO.MemoryStream finalOut = new System.IO.MemoryStream();
            ByteHelper.write( finalOut, sfnt.ToArray() );
            ByteHelper.write( finalOut, mdat.ToArray() );
            finalOut.Flush();
            byte[] finalData = finalOut.ToArray();
            setTrimmedData( finalData, finalData.Length );

            sfnt = null;
            mdat = null;

            setTrimmed( true );
        }
        catch ( Exception e )
        {
            Logger.getLogger().severe( e.Message, e );
            // Any failure is logged and rethrown as an IbexException wrapping the original
            // exception.
            throw new ibex4.exceptions.IbexException( e );
        }
    }

    /// <summary>
    /// Length is the size of the bytes actually written, and Length1 is the size of the font
    /// program before compression.
    /// </summary>
    protected override void addLengthEntries( bool trimmed )
    {
        if ( !trimmed )
        {
            addEntry( Names.LENGTH, new PrimitiveInteger( _rawData.Length ) );
            addEntry( Names.LENGTH1, new PrimitiveInteger( _rawData.Length ) );
        }
        else
        {
            if ( _compressed )
            {
                addEntry( Names.LENGTH, new PrimitiveInteger( _compressedData.Length ) );
                addEntry( Names.LENGTH1, new PrimitiveInteger( _uncompressedLength ) );
                addEntry( Names.FILTER, Names.FLATEDECODE );
            }
            else
            {
                addEntry( Names.LENGTH, new PrimitiveInteger( _trimmedData.Length ) );
                addEntry( Names.LENGTH1, new PrimitiveInteger( _trimmedData.Length ) );
            }
        }
    }

    public override Name getPDFNameKey()
    {
        return Names.FONTFILE2;
    }
}
