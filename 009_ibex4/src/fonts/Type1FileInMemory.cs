/*
 * Holds one Type 1 font, read from a PFB outline file and a PFM metrics file, and passes queries
 * on to those two parsers. load parses the PFM header first and then the whole PFB. After that,
 * every metric, width, kerning and code-translation call reads the PFM object, while the font data
 * and the three lengths come from the PFB object. A flag set from outside records whether the font
 * counts as Adobe Roman.
 */
using System;
using ibex4.logging;
using ibex4.exceptions;
using ibex4.collections;
using ibex4.renderer;

namespace ibex4.fonts
{
    class Type1FileInMemory
    {
        /// <summary>
        /// Set by load before parsing starts, so getFileName returns this path even when parsing
        /// then fails.
        /// </summary>
        private string _file_name_pfb;
        private string _file_name_pfm;
        private Type1PFBFile _pfb_file = new Type1PFBFile();
        private Type1PFMFile _pfm_file = new Type1PFMFile();
        public const int GLYPHS_IN_MAC_STANDARD_ORDER = 257;


        /// <summary>
        /// Only stores the flag; Type1FileReader.load sets it right after this object has been
        /// loaded.
        /// </summary>
        public void setIsAdobeRoman(bool b)
        {
            _isAdobeRoman = b;
        }

        public bool getIsAdobeRoman()
        {
            return _isAdobeRoman;
        }

        private bool _isAdobeRoman;

        public string getFileName() { return _file_name_pfb; }

        public void load(FRenderingContext rc, string file_name_pfb, string file_name_pfm)
        {
            _file_name_pfb = file_name_pfb;
            _file_name_pfm = file_name_pfm;
            // The PFM header is parsed before the PFB. If the PFM step throws, the PFB step never
            // runs. Any error is logged as a warning and rethrown wrapped in IbexException.
            try
            {
                _pfm_file.load(rc, _file_name_pfm).parseHeader();
                _pfb_file.load(rc, _file_name_pfb).parse();
            }
            catch (Exception e)
            {
                Logger.getLogger().warning(e);
                throw new IbexException(e);
            }
        }


        public String getFontName() { return (_pfm_file.getFontName()); }



        /// <summary>
        /// Without a metrics object the width falls back to font_size times 1000, so 12 becomes
        /// 12000; otherwise the PFM object computes it.
        /// </summary>
        public int getWidthOf(int ch, float font_size)
        {
            if (_pfm_file == null)
            {
                return (int)(font_size * 1000);
            }
            return _pfm_file.getWidthOf(ch, font_size);
        }

        public bool getSupportsCodePoint(int code_point)
        {
            if (_pfm_file == null)
            {
                return false;
            }
            return _pfm_file.getSupportsCodePoint(code_point);
        }


        public int getSubscriptOffset() { return _pfm_file.getSubscriptOffset(); }
        public int getSuperscriptOffset() { return _pfm_file.getSuperscriptOffset(); }

        public int getStrikeoutOffset() { return _pfm_file.getStrikeoutOffset(); }
        public int getStrikeoutThickness() { return _pfm_file.getStrikeoutThickness(); }

        public int getAscender() { return _pfm_file.getAscender(); }
        /// <summary>
        /// Returns the PFM descender with its sign flipped, so a PFM value of 200 comes back as
        /// -200.
        /// </summary>
        public int getDescender() { return -_pfm_file.getDescender(); }
        public int getCapHeight() { return _pfm_file.getCapHeight(); }

        public float getItalicAngle() { return _pfm_file.getItalicAngle(); }

        public int getMinWidth() { return _pfm_file.getMinWidth(); }

        public int getMaxWidth() { return _pfm_file.getMaxWidth(); }

        public int[] getWidths() { return _pfm_file.getWidths(); }

        public int getFirstChar() { return _pfm_file.getFirstChar(); }

        public int getLastChar() { return _pfm_file.getLastChar(); }

        public int getWidthOfNoDefCharacter() { return _pfm_file.getWidthOfNoDefCharacter(); }

        public byte[] getFontData() { return _pfb_file.getFontData(); }

        public int getLength1() { return _pfb_file.getLength1(); }
        public int getLength2() { return _pfb_file.getLength2(); }
        public int getLength3() { return _pfb_file.getLength3(); }

        public int getUnderlineThickness() { return _pfm_file.getUnderlineThickness(); }
        public int getUnderlineOffset() { return _pfm_file.getUnderlineOffset(); }
        public int getOverlineOffset() { return _pfm_file.getOverlineOffset(); }

        /// <summary>
        /// Returns 0, meaning no kerning adjustment, when there is no metrics object.
        /// </summary>
        public int getKerningX(int c1, int c2)
        {
            if (_pfm_file == null)
            {
                return 0;
            }
            return _pfm_file.getKerningX(c1, c2);
        }

        /// <summary>
        /// Without a metrics object the code point passes through unchanged.
        /// </summary>
        public int translate(int code_point)
        {
            if (_pfm_file == null)
            {
                return code_point;
            }
            return _pfm_file.translate(code_point);
        }
    }
}
