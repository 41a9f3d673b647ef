/*
 * Holds parsed TrueType cmap header data: the table offset, the number of encoding subtables and
 * one CMapEncoding record per subtable. It also defines the numeric platform and encoding IDs used
 * in that table. The toString methods render the records as text, one line per record, for
 * inspection.
 */
using System.Text;

namespace ibex4.fonts.truetype.tables {
    class CMap {
        public int offset;
        public int nTables;
        public CMapEncoding[] encodings;

        public string toString( )
        {
            StringBuilder b = new StringBuilder( );
            b.Append("CMap offset=").Append(offset)
                .Append(" nTables=").Append(nTables)
                .Append("\n");
            // The loop stops at nTables rather than encodings.Length, so encodings must hold at
            // least nTables entries, while a null array skips the loop. Example: offset 12 with
            // two encodings gives a header line followed by two CMapEncoding lines.
            for ( int i = 0; encodings != null && i < nTables; i++ ) {
                b.Append( encodings[i].toString( ) );
            }
            return b.ToString( );
        }

    }

    abstract class EncodingIDS {
        public const int SYMBOL = 0;
        public const int UNICODE = 1;
        public const int ShiftJIS = 2;
        public const int Big5 = 3;
        public const int PRC = 4;
        public const int Wansung = 5;
        public const int Johab = 6;
        public const int UNICODE_UCS_4 = 10;
    }

    abstract class Platforms {
        public const int APPLE_UNICODE = 0;
        public const int MAC = 1;
        public const int ISO = 2;
        public const int WINDOWS = 3;
    }
    
    class CMapEncoding {
        public const int FORMAT0_APPLE = 0;
        public const int FORMAT4 = 4;
        public const int FORMAT12 = 12;

        public int platformID;
        public int encodingID;
        /** bytes*/
        public int relativeOffset;
        /** bytes*/
        public int absoluteOffset;

        public string toString( )
        {
            StringBuilder b = new StringBuilder( );
            b.Append("CMapEncoding absoluteOffset=")
                .Append(absoluteOffset)
                .Append(" platform=").Append(platformID)
                .Append(" encodingID=").Append(encodingID)
                .Append("\n");
            return b.ToString( );
        }
    }
}
