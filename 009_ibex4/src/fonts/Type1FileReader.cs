/*
 * Loads a Type 1 font from its PFB and PFM files and wraps it as a LogicalType1Font. load must run
 * before makeUnicodeFont, which reads the in-memory font that load creates; until then that field
 * is null. Failures during loading surface as IbexException. A private helper builds 256 ANSI
 * widths, each preset to the notdef width, and maps each Unicode value to every ANSI code that
 * yields it.
 */
using System;
using ibex4.logging;
using ibex4.exceptions;
using ibex4.collections;
using ibex4.renderer;
using ibex4.formattingobjects;

namespace ibex4.fonts
{
    class Type1FileReader
    {
        private const int MACSTYLE_BOLD = 1;
        private const int MACSTYLE_ITALIC = 2;
        private ExtendedMap<object,object> _glyphIndexToUnicode = new ExtendedMap<object,object>();

        private ExtendedMap<object,object> _unicodeToGlyphIndex = new ExtendedMap<object,object>();
        private ExtendedMap<int, ExtendedList<int>> _ansiCodesForUnicodeValue;


        private Type1FileInMemory _sourceFileInMemory = null;
        private int[] _ansiWidths;

        /// <summary>
        /// Each call builds a new Type1FileInMemory, replacing any earlier one. Any exception is
        /// wrapped again in a new IbexException, including one the inner load already wrapped.
        /// </summary>
        public void load(FRenderingContext rc, string fileName_pfb, string filename_pfm)
        {
            try
            {
                _sourceFileInMemory = new Type1FileInMemory();
                _sourceFileInMemory.load(rc, fileName_pfb, filename_pfm);
                // The Adobe Roman test reads only the static WinAnsi table and the Adobe Latin
                // set, so its answer does not depend on the loaded font.
                _sourceFileInMemory.setIsAdobeRoman(isAbobeRoman());
            }
            catch (Exception e)
            {
                throw new IbexException(e);
            }
        }



        private void initialiseAnsiTables()
        {
            _ansiWidths = new int[256];
            _ansiCodesForUnicodeValue = new ExtendedMap<int, ExtendedList<int>>();

            int notdef = _sourceFileInMemory.getWidthOfNoDefCharacter();
            for (int i = 0; i < 256; i++)
            {
                _ansiWidths[i] = notdef;
            }
            // Codes 32 to 255 are added. Several share a Unicode value, so 0x2022 collects 127,
            // 129, 141, 143, 144, 149 and 157, and 0x0020 collects 32 and 160.
            for (int ansi = WinAnsiEncoding.FIRSTCODEUSED; ansi < (WinAnsiEncoding.size()); ansi++)
            {
                int unicode = WinAnsiEncoding.getUnicodeForAnsi(ansi);
                ExtendedList<int> ansis = _ansiCodesForUnicodeValue[unicode];
                if (ansis == null)
                {
                    ansis = new ExtendedList<int>();
                    _ansiCodesForUnicodeValue[unicode] = ansis;
                }
                ansis.push_back(ansi);
            }
        }



        private bool isAbobeRoman()
        {
            bool all = true;
            // Starts at 1 and skips null and notdef names. One name outside the Adobe set makes
            // the result false, though the loop still visits every code.
            for (int ansi = 1; ansi < 256; ansi++)
            {
                string name = WinAnsiEncoding.getUnicodeNameForAnsi(ansi);
                if ((name != null) && !name.Equals("notdef"))
                {
                    if (!AdobeStandardLatinCharacterSet.contains(name))
                    {
                        all = false;
                    }
                }
            }
            return all;
        }


        public LogicalType1FontBase makeUnicodeFont()
        {
            LogicalType1Font ttf = new LogicalType1Font();
            ttf.setSourceFont(_sourceFileInMemory);


            String font_name = _sourceFileInMemory.getFontName();
            if (font_name == null)
            {
                // With no font name, the current millisecond (0 to 999) becomes the base font
                // name, such as "417".
                font_name = Convert.ToString(DateTime.Now.Millisecond);
            }
            ttf.setBaseFont(font_name);
            return ttf;
        }
    }
}
