using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.helpers;
using System;

namespace ibex4.fonts
{
    /// <summary>
    /// Reads Windows PFM metrics for a Type 1 font: the header, extended metrics, the per-character
    /// width table and pair kerning.
    /// </summary>
    internal class Type1PFMFile : LowLevelFile
    {
        public Type1PFMFile load(FRenderingContext rc, string file_name)
        {
            loadData(rc, file_name);
            return this;
        }

        public int getStrikeoutOffset()
        {
            return _etmStrikeOutOffset;
        }

        public int getStrikeoutThickness()
        {
            return _etmStrikeOutWidth;
        }

        public int getSubscriptOffset()
        {
            return _etmSubScript;
        }

        public int getSuperscriptOffset()
        {
            return _etmSuperScript;
        }

        public String getFontName()
        {
            return _font_name;
        }

        /// <summary>
        /// Offsets are read from the start of the data, so parseHeader can be called again with the
        /// same result. The fields must be read in the order laid out below, because each skip
        /// moves m_offset to the next field.
        /// </summary>
        public void parseHeader()
        {
            /*
             * Windows 3.1 PFM File Organisation.
             *
             * PFMHEADER
             * {
             *    WORD  dfVersion;                  0x00;
             *    DWORD dfSize;                     0x02;
             *    char  dfCopyright[60];            0x06;
             *    WORD  dfType;                     0x42;
             *    WORD  dfPoints;                   0x44;
             *    WORD  dfVertRes;                  0x46;
             *    WORD  dfHorizRes;                 0x48;
             *    WORD  dfAscent;                   0x4A;
             *    WORD  dfInternalLeading;          0x4C;
             *    WORD  dfExternalLeading;          0x4E;
             *    BYTE  dfItalic;                   0x50;
             *    BYTE  dfUnderline;                0x51;
             *    BYTE  dfStrikeOut;                0x52;
             *    WORD  dfWeight;                   0x53;
             *    BYTE  dfCharSet;                  0x55;
             *    WORD  dfPixWidth;                 0x56;
             *    WORD  dfPixHeight;                0x58;
             *    BYTE  dfPitchAndFamily;           0x5A;
             *    WORD  dfAvgWidth;                 0x5B;
             *    WORD  dfMaxWidth;                 0x5D;
             *    BYTE  dfFirstChar;                0x5F;
             *    BYTE  dfLastChar;                 0x60;
             *    BYTE  dfDefaultChar;              0x61;
             *    BYTE  dfBreakChar;                0x62;
             *    WORD  dfWidthBytes;               0x63; UNUSED
             *    DWORD dfDevice;                   0x65;
             *    DWORD dfFace;                     0x69;
             *    DWORD dfBitsPointer;              0x6D; UNUSED
             *    DWORD dfBitsOffset;               0x71; UNUSED
             *    WORD  dfSizeFields;               0x75; UNUSED
             *    DWORD dfExtMetricsOffset;         0x77;
             *    DWORD dfExtentTable;              0x7B;
             *    DWORD dfOriginTable;              0x7F; UNUSED
             *    DWORD dfPairKernTable;            0x83;
             *    DWORD dfTrackKernTable;           0x87; UNUSED
             *    DWORD dfDriverInfo;               0x8B; UNUSED
             * }
             * Subsequent Data.
             * PFMEXTENT            (optional)
             * PAIRKERNTABLE         (optional)
             * TRACKTABLE            (optional) UNUSED
             * FAMILYNAME           (optional)
             * FACENAME
             * WIDTHTABLE            (optional)
             *
             * typedef struct extentable
             * {
             *    int Extent[(LastChar-FirstChar)+1];
             * } TABLE;
             *
             * typedef struct extmetrics
             * {
             *    WORD etmSize;                     0x00;
             *    WORD etmPointSize;                0x02;
             *    WORD etmOrientation;              0x04;
             *    WORD etmMasterHeight;             0x06;
             *    WORD etmMinScale;                 0x08;
             *    WORD etmMaxScale;                 0x0A;
             *    WORD etmMasterUnits;              0x0C;
             *    WORD etmCapHeight;                0x0E;
             *    WORD etmXHeight;                  0x10;
             *    WORD etmLowerCaseAscent;          0x12;
             *    WORD etmLowerCaseDescent;         0x14;
             *    WORD etmSlant;                    0x16;
             *    WORD etmSuperScript;              0x18;
             *    WORD etmSubScript;                0x1A;
             *    WORD etmSuperScriptSize;          0x1C;
             *    WORD etmSubScriptSize;            0x1E;
             *    WORD etmUnderlineOffset;          0x20;
             *    WORD etmUnderlineWidth;           0x22;
             *    WORD etmDoubleUpperUnderlineOffset; 0x24;
             *    WORD etmDoubleLowerUnderlineOffset; 0x26;
             *    WORD etmDoubleUpperUnderlineWidth;0x28;
             *    WORD etmDoubleLowerUnderlineWidth;0x2A;
             *    WORD etmStrikeOutOffset;          0x2C;
             *    WORD etmStrikeOutWidth;           0x2E;
             *    WORD etmKernPairs;                0x30;
             *    WORD etmKernTracks;               0x32;
             * } EXTMETRICS;
             *
             * Subsequent Data.
             *
             * KERNPAIR (Repeated KernPair Times)
             *    BYTE k1;
             *    BYTE k2;
             *    WORD k3;
             *
             * TRACKTABLE etmKernTracks ; UNUSED
             */
            m_offset = 0;
            readType1WORD(); // see above header offset 0x00
            readType1DWORD(); // see above header offset 0x02
            m_offset += 60; // see above header offset 0x06
            m_offset += 2; // versions, dfType, offset 0x42
            m_offset += 2; // points
            m_offset += 2; // vert res
            m_offset += 2; // horr res
            _ascender = readType1WORD(); // dfAscent, offset 0x4A
            m_offset += 2; // dfInternalLeading, offset 0x4C
            m_offset += 2; // dfExternalLeading, offset 0x4E
            // Read only to move past the byte, and the value is discarded.
            readByte(); // italic status;
            m_offset += 1; // dfUnderline
            m_offset += 1; // dfStrikeOut
            m_offset += 2; // dfWeight
            _dfCharSet = readByte(); // dfCharSet
            m_offset += 2; // dfPixWidth
            m_offset += 2; // dfPixHeigh
            m_offset += 1; // dfPitchAndFamily
            m_offset += 2; // dfAvgWidth
            _dfMaxWidth = readType1WORD(); // dfMaxWidth, offset 0x5D
            // First and last character codes bound the extent table. Its length is lastChar -
            // firstChar + 1, for example 32 to 255 gives 224 entries.
            _firstChar = readUnsignedByte();
            _lastChar = readUnsignedByte();
            m_offset += 1; // dfDefaultChar
            m_offset += 1; // dfBreakChar
            m_offset += 2; // dfWidthBytes
            m_offset += 4; // dfDevice
            // dfFace is an absolute offset to the zero-terminated face name.
            int offset_to_font_name = readType1DWORD(); // dfFace, offset 0x69

            // Read font name while we are here.
            int old = m_offset;
            m_offset = offset_to_font_name;
            _font_name = readZeroTerminatedString();
            m_offset = old;

            m_offset += 4; // dfBitsPointer
            m_offset += 4; // dfBitsOffset
            readType1WORD(); // dfSizeFields, offset 0x75
            int ext_metrics_offset = readType1DWORD(); // dfExtMetricsOffset, offset 0x77
            int extent_table_offset = readType1DWORD(); // dfExtentTable, offset 0x7B
            m_offset += 4; // dfOriginTable
            _dfPairKernTableOffset = readType1DWORD(); // dfPairKernTable, offset 0x83
            readType1DWORD(); // dfTrackKernTable
            readType1DWORD(); // dfDriverInfo

            // The extended metrics must be loaded first, because they set _etmKernPairs, which the
            // kerning check below depends on.
            loadExtMetrics(ext_metrics_offset);
            loadExtentTable(extent_table_offset);

            // Kerning is loaded only when both a table offset and a non-zero pair count are
            // present.
            if (_dfPairKernTableOffset != 0 && _etmKernPairs > 0)
            {
                loadKerningTable();
            }
        }

        /// <summary>
        /// Builds a lookup with 65536 entries keyed by (c1 &lt;&lt; 8) + c2. For example, pair
        /// 'A','V' (65, 86) is stored at 65*256+86 = 16726. Pairs with no kerning read as 0.
        /// </summary>
        private void loadKerningTable()
        {
            m_offset = _dfPairKernTableOffset;

            _kerningData = new short[65536];
            // The count stored in the table is skipped, and _etmKernPairs drives the loop instead.
            readType1SHORT(); // number of kerning pairs
            for (int n = 0; n < _etmKernPairs; n++)
            {
                int c1 = readUnsignedByte();
                int c2 = readUnsignedByte();
                int x = readType1SHORT();

                // Pairs that involve code 0 are dropped. Every stored key stays within 257 and
                // 65535.
                if (c1 > 0 && c1 < 256 && c2 > 0 && c2 < 256)
                {
                    _kerningData[(c1 << 8) + c2] = (short)x;
                }
            }
        }

        private void loadExtMetrics(int offset)
        {
            // An offset of 0 means there are no extended metrics, so every etm field stays 0.
            if (offset == 0)
            {
                return;
            }

            m_offset = offset;

            readType1SHORT(); // etmSize
            m_offset += 2; // pointSize
            m_offset += 2; // orientation
            m_offset += 2; // masterHeight
            m_offset += 2; // minScale
            m_offset += 2; // maxScale
            m_offset += 2; // masterUnits
            _etmCapHeight = readType1SHORT(); // etmCapHeight
            m_offset += 2; // xHeight
            m_offset += 2; // lowerCaseAscent
            _etmLowerCaseDescent = readType1SHORT(); // lowerCaseDescent
            _etmSlant = readType1SHORT();
            _etmSuperScript = readType1SHORT(); // etmSuperScript
            _etmSubScript = readType1SHORT(); // etmSubScript
            m_offset += 2; // superScriptSize
            m_offset += 2; // subScriptSize
            _etmUnderlineOffset = readType1SHORT(); // etmUnderlineOffset
            _etmUnderlineWidth = readType1SHORT(); // etmUnderlineWidth
            m_offset += 2; // doubleUpperUnderlineOffset
            m_offset += 2; // doubleLowerUnderlineOffset
            m_offset += 2; // doubleUpperUnderlineWidth
            m_offset += 2; // doubleLowerUnderlineWidth
            _etmStrikeOutOffset = readType1SHORT(); // etmStrikeOutOffset
            _etmStrikeOutWidth = readType1SHORT(); // etmStrikeOutWidth
            _etmKernPairs = readType1WORD(); // etmKernPairs
            m_offset += 2; // etmKernTracks offset 0x32
        }

        /// <summary>
        /// An offset of 0 leaves the table null, so width lookups return 0 and getSupportsCodePoint
        /// returns false.
        /// </summary>
        private void loadExtentTable(int offset)
        {
            if (offset == 0)
            {
                return;
            }

            m_offset = offset;

            int n = _lastChar - _firstChar + 1;
            _extentTable = new int[n];
            for (int i = 0; i < n; i++)
            {
                _extentTable[i] = readType1SHORT();
            }
        }

        /// <summary>
        /// Scales the stored width by font_size and truncates toward zero. For example, a width of
        /// 500 at size 12.5 gives 6250.
        /// </summary>
        public int getWidthOf(int code_point, float font_size)
        {
            if (_extentTable == null)
            {
                return 0;
            }
            int index = code_point - _firstChar;
            if (index >= 0 && index < _extentTable.Length)
            {
                // The cast truncates, so fractional parts are lost.
                return (int)(_extentTable[index] * font_size);
            }
            return 0;
        }

        /// <summary>
        /// A code point counts as supported when it falls anywhere in the first to last range, even
        /// if its width is 0.
        /// </summary>
        public bool getSupportsCodePoint(int code_point)
        {
            if (_extentTable == null)
            {
                return false;
            }
            int index = code_point - _firstChar;
            if (index >= 0 && index < _extentTable.Length)
            {
                return true;
            }
            return false;
        }

        public int getAscender()
        {
            return _ascender;
        }

        public int getDescender()
        {
            return _etmLowerCaseDescent;
        }

        public int getCapHeight()
        {
            return _etmCapHeight;
        }

        /// <summary>
        /// etmSlant is held in tenths of a degree. For example, -120 gives -12.0 degrees.
        /// </summary>
        public float getItalicAngle()
        {
            return _etmSlant / 10.0f;
        }

        public int getMinWidth()
        {
            return 1;
        }

        public int getMaxWidth()
        {
            return _dfMaxWidth;
        }

        public int[] getWidths()
        {
            return _extentTable;
        }

        public int getFirstChar()
        {
            return _firstChar;
        }

        public int getLastChar()
        {
            return _lastChar;
        }

        /// <summary>
        /// Uses the width of the first character in the range.
        /// </summary>
        public int getWidthOfNoDefCharacter()
        {
            if (_extentTable != null && _extentTable.Length > 0)
            {
                return _extentTable[0];
            }
            return 0;
        }

        public int getUnderlineThickness()
        {
            return _etmUnderlineWidth;
        }

        /// <summary>
        /// The sign is flipped so that the offset is returned as a negative value below the
        /// baseline.
        /// </summary>
        public int getUnderlineOffset()
        {
            return -_etmUnderlineOffset;
        }

        /// <summary>
        /// Nothing in the shown code assigns this field, so the value stays 0.
        /// </summary>
        public int getOverlineOffset()
        {
            return _etmOverlineOffset;
        }

        /// <summary>
        /// Uses the same (c1 &lt;&lt; 8) + c2 key as loadKerningTable. Keys outside the table,
        /// including negative ones, return 0.
        /// </summary>
        public int getKerningX(int c1, int c2)
        {
            if (_kerningData != null)
            {
                int lookup = (c1 << 8) + c2;
                if (lookup >= 0 && lookup < _kerningData.Length)
                {
                    return _kerningData[lookup];
                }
            }
            return 0;
        }

        /// <summary>
        /// Maps a code point to a glyph index through the code page selected by dfCharSet. Unknown
        /// character sets are logged and fall back to code page 1250.
        /// </summary>
        public int translate(int code_point)
        {
            // Not perfect becuase we can't always determine
            // accurately the character set.
            // Therefore we need to fall back to try another
            // codepage.
            switch (_dfCharSet)
            {
                case CodePages.ANSI_CHARSET:
                case CodePages.DEFAULT_CHARSET:
                    return CodePage1252.getGlyphIndex(code_point);
                case CodePages.SYMBOL_CHARSET:
                    return CodePage42.getGlyphIndex(code_point);
                case CodePages.HEBREW_CHARSET:
                    return CodePage1255.getGlyphIndex(code_point);
                case CodePages.ARABIC_CHARSET:
                    return CodePage1256.getGlyphIndex(code_point);
                case CodePages.GREEK_CHARSET:
                    return CodePage1253.getGlyphIndex(code_point);
                case CodePages.TURKISH_CHARSET:
                    return CodePage1254.getGlyphIndex(code_point);
                case CodePages.VIETNAMESE_CHARSET:
                    return CodePage1258.getGlyphIndex(code_point);
                case CodePages.THAI_CHARSET:
                    return CodePage874.getGlyphIndex(code_point);
                case CodePages.EASTEUROPE_CHARSET:
                    return CodePage1250.getGlyphIndex(code_point);
                case CodePages.RUSSIAN_CHARSET:
                    return CodePage1251.getGlyphIndex(code_point);
                case CodePages.BALTIC_CHARSET:
                    return CodePage1257.getGlyphIndex(code_point);
                default:
                    Logger.getLogger().severe("no code table found for character set " + _dfCharSet.ToString());
                    return CodePage1250.getGlyphIndex(code_point);
            }
        }

        private int _dfPairKernTableOffset;
        private int _etmKernPairs;
        private short[] _kerningData;
        private int _dfMaxWidth;
        private int _etmSlant;
        private int _etmCapHeight;
        private int _firstChar;
        private int _lastChar;
        private int _ascender;
        private int _etmLowerCaseDescent;
        private String _font_name;
        private int[] _extentTable;
        private int _etmStrikeOutOffset;
        private int _etmStrikeOutWidth;
        private int _etmSubScript;
        private int _etmSuperScript;
        private int _etmUnderlineOffset;
        private int _etmUnderlineWidth;
        private int _etmOverlineOffset;
        private int _dfCharSet;
    }
}
