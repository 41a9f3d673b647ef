using ibex4.collections;
using ibex4.exceptions;
using ibex4.fonts.truetype.tables;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.helpers;
using System;

namespace ibex4.fonts
{
    /// <summary>
    /// Loads a TrueType font, or one font from a TrueType collection, and builds the Unicode and
    /// ANSI lookup tables used by the composite font.
    /// </summary>
    internal class TTFFileReader
    {
        /// <summary>
        /// Passing this index means the file is loaded as a single font and not through the
        /// collection header.
        /// </summary>
        public const int TTC_NOT_A_COLLECTION = 0;

        /**
         * Load the specified file as a TLC or TTF file
         * @param rc the renderer to pass to memory mapping system
         * @param FileName the name of the file to be loaded
         * @param ttc_collection_index the ttc collection index to get the correct ttc file
        */
        public void Load(FRenderingContext rc, string FileName, int ttc_collection_index)
        {
            try
            {
                int offset_of_tt_file = 0;
                if (ttc_collection_index == TTC_NOT_A_COLLECTION)
                {
                    // https://en.wikipedia.org/wiki/TrueType#TrueType_Collection_.28.TTC.29
                    m_sourceFileInMemory = new TTFileInMemory();
                    m_sourceFileInMemory.Load(rc, FileName);
                }
                else
                {
                    offset_of_tt_file = LoadSourceFileFromTTC(rc, FileName, ttc_collection_index);
                }

                // For a collection, table directory offsets are taken from the selected font's
                // offset within the same file. For a single font the offset is 0.
                m_sourceFileInMemory.ReadTableDirectory(offset_of_tt_file);

                m_sourceFileInMemory.readHead();
                m_sourceFileInMemory.readMaxp();
                m_sourceFileInMemory.readHhea();
                m_sourceFileInMemory.readGPOSTable();
                // readHmtx needs the hhea table, so readHhea must come first.
                m_sourceFileInMemory.readHmtx(m_sourceFileInMemory.getHorizontalHeaderTable());

                // Must run before ReadCmap, which fills the ANSI code lists that this call
                // creates.
                initialiseAnsiTables();

                m_sourceFileInMemory.ReadOS2Table(); // Get the Weight Class

                m_sourceFileInMemory.readLoca();

                try
                {
                    // Not essential that we load the pclt table
                    // but if the end font ever uses it then we
                    // would need to.
                    m_sourceFileInMemory.readPclt();
                }
                catch (NoSuchTableException)
                {
                    // Not sure if this memory reading class is being used as a general purpose
                    // so leave this alone for the time being, need to avoid using the raise method
                    // because this area might get re-used in a less critical area of programming.
                }

                m_sourceFileInMemory.ReadNameTable();
                try
                {
                    if (m_sourceFileInMemory.tableExists("kern"))
                    {
                        m_sourceFileInMemory.readKerningTable();
                    }
                }
                catch (NoSuchTableException)
                {
                    // Not sure if this memory reading class is being used as a general purpose
                    // so leave this alone for the time being, need to avoid using the raise method
                    // because this area might get re-used in a less critical area of programming.
                }

                m_sourceFileInMemory.ReadCmap(_unicodeToGlyphIndex, _glyphIndexToUnicode, m_ansiCodesForUnicodeValue, FileName); // Get Glyph Index to Unicode Table
                m_sourceFileInMemory.readPostTable();
                // Runs after the tables are read. It depends only on the WinAnsi and Adobe sets,
                // not on the font.
                m_sourceFileInMemory.setIsAdobeRoman(getIsAbobeRoman());
            }
            catch (Exception e)
            {
                // Every failure while loading is wrapped in IbexException.
                throw new IbexException(e);
            }
        }

        /// <summary>
        /// Reads only the table directory, name and OS/2 tables, for font discovery. Any failure is
        /// logged and null is returned, not thrown. Header fields stay at their defaults when a
        /// table is absent.
        /// </summary>
        public FontHeader LoadNameTableOnly(FRenderingContext rc, string file_name, int ttc_collection_index)
        {
            try
            {
                int offset_of_tt_file = 0;
                if (ttc_collection_index == TTC_NOT_A_COLLECTION)
                {
                    m_sourceFileInMemory = new TTFileInMemory();
                    m_sourceFileInMemory.Load(rc, file_name);
                }
                else
                {
                    offset_of_tt_file = LoadSourceFileFromTTC(rc, file_name, ttc_collection_index);
                }

                m_sourceFileInMemory.ReadTableDirectory(offset_of_tt_file);
                
                FontHeader header = new FontHeader();

                if (m_sourceFileInMemory.getTable("name") != null)
                {
                    m_sourceFileInMemory.ReadNameTable();

                    NameTable nt = m_sourceFileInMemory.GetNameTable();

                    if (nt != null)
                    {
                        header.fontName = nt.fontName;
                        header.fullName = nt.fullName;
                        header.style = nt.style;
                        header.additionalFontNames = nt.additionalFontNames;
                    }
                }

                if (m_sourceFileInMemory.getTable("OS/2") != null)
                {
                    OS2Table os2 = m_sourceFileInMemory.ReadOS2Table();
                    if (os2 != null)
                    {
                        header.weightClass = os2.usWeightClass;
                        header.selection = os2.selection;
                    }
                }

                return header;
            }
            catch (Exception e)
            {
                Logger.getLogger().info("problem loading font from \"" + file_name + "\" " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Same sequence as the file-based Load but from bytes in memory. This version does not
        /// read the GPOS table.
        /// </summary>
        public void Load(FRenderingContext rc, byte[] font_data, int ttc_collection_index, string FileName)
        {
            try
            {
                int offset_of_tt_file = 0;
                if (ttc_collection_index == TTC_NOT_A_COLLECTION)
                {
                    m_sourceFileInMemory = new TTFileInMemory();
                    m_sourceFileInMemory.load(rc, font_data);
                }
                else
                {
                    offset_of_tt_file = loadSourceFileFromTTC(rc, font_data, ttc_collection_index);
                }

                m_sourceFileInMemory.ReadTableDirectory(offset_of_tt_file);

                m_sourceFileInMemory.readHead();
                m_sourceFileInMemory.readMaxp();
                m_sourceFileInMemory.readHhea();
                m_sourceFileInMemory.readHmtx(m_sourceFileInMemory.getHorizontalHeaderTable());

                initialiseAnsiTables();

                m_sourceFileInMemory.ReadOS2Table(); // Get the Weight Class

                m_sourceFileInMemory.readLoca();

                try
                {
                    // Not essential that we load the pclt table
                    // but if the end font ever uses it then we
                    // would need to.
                    m_sourceFileInMemory.readPclt();
                }
                catch (NoSuchTableException)
                {
                    // Not sure if this memory reading class is being used as a general purpose
                    // so leave this alone for the time being, need to avoid using the raise method
                    // because this area might get re-used in a less critical area of programming.
                }

                m_sourceFileInMemory.ReadNameTable();
                try
                {
                    if (m_sourceFileInMemory.tableExists("kern"))
                    {
                        m_sourceFileInMemory.readKerningTable();
                    }
                }
                catch (NoSuchTableException)
                {
                    // Not sure if this memory reading class is being used as a general purpose
                    // so leave this alone for the time being, need to avoid using the raise method
                    // because this area might get re-used in a less critical area of programming.
                }

                m_sourceFileInMemory.ReadCmap(_unicodeToGlyphIndex, _glyphIndexToUnicode, m_ansiCodesForUnicodeValue, FileName); // Get Glyph Index to Unicode Table
                m_sourceFileInMemory.readPostTable();
                m_sourceFileInMemory.setIsAdobeRoman(getIsAbobeRoman());
            }
            catch (Exception e)
            {
                throw new IbexException(e);
            }
        }

        /// <summary>
        /// Loads the whole collection file and returns the offset of the requested font within it.
        /// </summary>
        private int LoadSourceFileFromTTC(FRenderingContext rc, string file_name, int ttc_collection_index)
        {
            m_sourceFileInMemory = new TTFileInMemory();
            m_sourceFileInMemory.Load(rc, file_name);
            m_sourceFileInMemory.readTTCCollectionTable();

            return (int)m_sourceFileInMemory.getCollectionOffset(ttc_collection_index);
        }

        private int loadSourceFileFromTTC(FRenderingContext rc, byte[] font_data, int ttc_collection_index)
        {
            m_sourceFileInMemory = new TTFileInMemory();
            m_sourceFileInMemory.load(rc, font_data);
            m_sourceFileInMemory.readTTCCollectionTable();

            return (int)m_sourceFileInMemory.getCollectionOffset(ttc_collection_index);
        }

        /// <summary>
        /// Maps each Unicode value to every WinAnsi code from 32 upward that produces it. One
        /// Unicode value can have several codes.
        /// </summary>
        private void initialiseAnsiTables()
        {
            m_sourceFileInMemory.initialiseAnsiWidths();
            m_ansiCodesForUnicodeValue = new ExtendedMap<int, ExtendedList<int>>();
            for (int n = 32; n < WinAnsiEncoding.size(); n++)
            {
                int unicode = WinAnsiEncoding.getUnicodeForAnsi(n);
                ExtendedList<int> codes = m_ansiCodesForUnicodeValue.get(unicode);
                if (codes == null)
                {
                    codes = new ExtendedList<int>();
                    m_ansiCodesForUnicodeValue.Add(unicode, codes);
                }
                codes.push_back(n);
            }
        }

        /// <summary>
        /// Converts font units to PDF units through the head table. Without a head table the value
        /// passes through unchanged.
        /// </summary>
        private int toPDFUnits(int n)
        {
            HeadTable header = m_sourceFileInMemory.getHeadTable();
            if (header != null)
            {
                return header.convertTTFToPDF(n);
            }
            else
            {
                return n;
            }
        }

        /// <summary>
        /// True only when every named WinAnsi glyph from 1 to 255, other than notdef, is in the
        /// Adobe standard Latin set.
        /// </summary>
        private bool getIsAbobeRoman()
        {
            bool is_adobe_roman = true;
            for (int n = 1; n < 256; n++)
            {
                String glyph_name = WinAnsiEncoding.getUnicodeNameForAnsi(n);
                if (glyph_name != null && glyph_name.Equals("notdef") == false)
                {
                    if (AdobeStandardLatinCharacterSet.contains(glyph_name) == false)
                    {
                        is_adobe_roman = false;
                    }
                }
            }
            return is_adobe_roman;
        }

        /// <summary>
        /// Collects every ANSI code whose Unicode value maps to this glyph. A glyph index out of
        /// range gives an empty list.
        /// </summary>
        private ExtendedList<object> getAnsiCodesForGlyph(int glyph)
        {
            GlyphMetric[] metrics = m_sourceFileInMemory.getMetrics();
            ExtendedList<object> result = new ExtendedList<object>();
            if (glyph >= 0 && glyph < metrics.Length)
            {
                for (int n = 0; n < metrics[glyph].m_unicodeCodes.Count; n++)
                {
                    int code = metrics[glyph].m_unicodeCodes.getAt(n);
                    if (m_ansiCodesForUnicodeValue.ContainsKey(code))
                    {
                        ExtendedList<int> codes = m_ansiCodesForUnicodeValue[code];
                        if (codes != null)
                        {
                            foreach (int cc in codes)
                            {
                                object c = cc;
                                result.Add(c);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copies kern pairs onto every ANSI code pair that their glyphs map to. Data holds triples
        /// of left, right and value, so pair m starts at m*3.
        /// </summary>
        private void calculateAnsiKerning(FLogicalCompositeFont font)
        {
            KerningTable kerning = m_sourceFileInMemory.getKerningTable();
            if (kerning == null)
            {
                return;
            }
            for (int i = 0; i < kerning.subTables.Length; i++)
            {
                KerningSubTable kst = kerning.subTables[i];
                for (int m = 0; m < kst.nPairs; m++)
                {
                    int left = kst.data[m * 3 + 0];
                    int right = kst.data[m * 3 + 1];
                    int value = kst.data[m * 3 + 2];
                    // Pairs that involve glyph 0 or have a zero value are skipped.
                    if (left != 0 && right != 0 && value != 0)
                    {
                        ExtendedList<object> left_codes = getAnsiCodesForGlyph(left);
                        ExtendedList<object> right_codes = getAnsiCodesForGlyph(right);
                        for (int j = 0; j < left_codes.Count; j++)
                        {
                            for (int k = 0; k < right_codes.Count; k++)
                            {
                                int l = IntHelper.intFromObject(left_codes[j]);
                                int r = IntHelper.intFromObject(right_codes[k]);

                                font.setKerningX((char)l, (char)r, toPDFUnits(value));
                            }
                        }
                    }
                }
            }
        }

        public FLogicalCompositeFont makeUnicodeFont(FRenderingContext rc)
        {
            FLogicalCompositeFont font = new FLogicalCompositeFont();

            font.setTTFFile(m_sourceFileInMemory);

            String PSFontName = m_sourceFileInMemory.getFontName();
            if (PSFontName == null)
            {
                // Without a PostScript name, the current millisecond (0 to 999) is used as the
                // base font name.
                PSFontName = System.Convert.ToString(DateTime.Now.Millisecond);
            }

            LogicalCIDFontType2 fontD = font.getDescendant();
            fontD.setBaseFont(rc, PSFontName);
            fontD.setUnicodeToGlyphIndexes(_unicodeToGlyphIndex, _glyphIndexToUnicode);
            fontD.setGlyphMetrics(m_sourceFileInMemory.getMetrics());
            // Ascender and descender come from hhea, converted to PDF units.
            font.setAscender(toPDFUnits(m_sourceFileInMemory.getHHEA_Ascender()));
            font.setDescender(toPDFUnits(m_sourceFileInMemory.getHHEA_Descender()));
            calculateAnsiKerning(font);

            return font;
        }

        private ExtendedMap<int, int> _glyphIndexToUnicode = new ExtendedMap<int, int>();
        private ExtendedMap<int, int> _unicodeToGlyphIndex = new ExtendedMap<int, int>();
        private ExtendedMap<int, ExtendedList<int>> m_ansiCodesForUnicodeValue;

        private const int MACSTYLE_BOLD = 1;
        private const int MACSTYLE_ITALIC = 2;

        private TTFileInMemory m_sourceFileInMemory;
    }
}
