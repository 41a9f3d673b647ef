/*
 * Provides a fixed static table for the 256 codes of the Windows ANSI single-byte encoding, giving
 * each code a glyph name and a Unicode value. A static constructor fills the table once, before
 * any static member is first used, so callers never see it half built. Codes below 32 all hold the
 * name "notdef" and the value 0; the other codes get explicit pairs. Type1FileReader reads the
 * table through the three lookup methods, both to build its reverse Unicode-to-ANSI map and to
 * test glyph names against the Adobe set.
 */
namespace ibex4.fonts
{
    /// <summary>
    /// Pairs a glyph name with its Unicode value; as a struct, each array slot holds its own copy
    /// of both fields.
    /// </summary>
    struct WinAnsiEncodingPair
    {
        /// <summary>
        /// Glyph name, such as "space" or "Euro"; set for every slot once the static constructor
        /// has finished.
        /// </summary>
        public string _name;
        /// <summary>
        /// A single UTF-16 char, so only values up to 0xFFFF fit, which covers every value in this
        /// table.
        /// </summary>
        public char _uni;

        /// <summary>
        /// Sets both fields, as a struct constructor must.
        /// </summary>
        public WinAnsiEncodingPair(string astring, char uni)
        {
            _name = astring;
            _uni = uni;
        }


        /// <summary>
        /// Overwrites both fields in place. It changes the table only because an array element is a
        /// variable; called on a copy, such as a value read from a List, it would leave the stored
        /// entry untouched.
        /// </summary>
        public void set(string astring, char uni)
        {
            _name = astring;
            _uni = uni;
        }
    }


    /// <summary>
    /// All members are static; there is no instance state.
    /// </summary>
    class WinAnsiEncoding
    {
        /// <summary>
        /// Indexed directly by ANSI code, 0 to 255, one slot per code, and shared by every caller.
        /// </summary>
        private static WinAnsiEncodingPair[] ansiToUnicode;


        /// <summary>
        /// Codes below this value are filled with notdef. Type1FileReader starts its reverse
        /// mapping here, so those codes never appear in that map.
        /// </summary>
        public const int FIRSTCODEUSED = 32;

        /// <summary>
        /// Runs once before the first use of any static member, so every lookup sees the complete
        /// table.
        /// </summary>
        static WinAnsiEncoding()
        {
            // New struct slots start with a null name and the value 0 until the statements below
            // fill them.
            ansiToUnicode = new WinAnsiEncodingPair[256];
            // Both fields are assigned before the local is read, which C# requires for a struct
            // declared without new.
            WinAnsiEncodingPair notdef;
            notdef._name = "notdef";
            notdef._uni = (char) (0x0000);

            // Codes 0 to 31 get the name "notdef" and the value 0, so getUnicodeForAnsi(10)
            // returns 0 and getUnicodeNameForAnsi(10) returns "notdef".
            for (int i = 0; i < FIRSTCODEUSED; i++)
            {
                ansiToUnicode[i]._name = notdef._name;
                ansiToUnicode[i]._uni = notdef._uni;
            }

            // From 32 to 126, each Unicode value equals its code. For example, 65 gives 0x0041,
            // the letter A, stored with the glyph name "A".
            ansiToUnicode[32].set("space", (char) (0x0020));
            ansiToUnicode[33].set("exclam", (char) (0x0021));
            ansiToUnicode[34].set("quotedbl", (char) (0x0022));
            ansiToUnicode[35].set("numbersign", (char) (0x0023));
            ansiToUnicode[36].set("dollar", (char) (0x0024));
            ansiToUnicode[37].set("percent", (char) (0x0025));
            ansiToUnicode[38].set("ampersand", (char) (0x0026));
            ansiToUnicode[39].set("quotesingle", (char) (0x0027));
            ansiToUnicode[40].set("parenleft", (char) (0x0028));
            ansiToUnicode[41].set("parenright", (char) (0x0029));
            ansiToUnicode[42].set("asterisk", (char) (0x002A));
            ansiToUnicode[43].set("plus", (char) (0x002B));
            ansiToUnicode[44].set("comma", (char) (0x002C));
            ansiToUnicode[45].set("hyphen", (char) (0x002D));
            ansiToUnicode[46].set("period", (char) (0x002E));
            ansiToUnicode[47].set("slash", (char) (0x002F));
            ansiToUnicode[48].set("zero", (char) (0x0030));
            ansiToUnicode[49].set("one", (char) (0x0031));
            ansiToUnicode[50].set("two", (char) (0x0032));
            ansiToUnicode[51].set("three", (char) (0x0033));
            ansiToUnicode[52].set("four", (char) (0x0034));
            ansiToUnicode[53].set("five", (char) (0x0035));
            ansiToUnicode[54].set("six", (char) (0x0036));
            ansiToUnicode[55].set("seven", (char) (0x0037));
            ansiToUnicode[56].set("eight", (char) (0x0038));
            ansiToUnicode[57].set("nine", (char) (0x0039));
            ansiToUnicode[58].set("colon", (char) (0x003A));
            ansiToUnicode[59].set("semicolon", (char) (0x003B));
            ansiToUnicode[60].set("less", (char) (0x003C));
            ansiToUnicode[61].set("equal", (char) (0x003D));
            ansiToUnicode[62].set("greater", (char) (0x003E));
            ansiToUnicode[63].set("question", (char) (0x003F));
            ansiToUnicode[64].set("at", (char) (0x0040));
            ansiToUnicode[65].set("A", (char) (0x0041));
            ansiToUnicode[66].set("B", (char) (0x0042));
            ansiToUnicode[67].set("C", (char) (0x0043));
            ansiToUnicode[68].set("D", (char) (0x0044));
            ansiToUnicode[69].set("E", (char) (0x0045));
            ansiToUnicode[70].set("F", (char) (0x0046));
            ansiToUnicode[71].set("G", (char) (0x0047));
            ansiToUnicode[72].set("H", (char) (0x0048));
            ansiToUnicode[73].set("I", (char) (0x0049));
            ansiToUnicode[74].set("J", (char) (0x004A));
            ansiToUnicode[75].set("K", (char) (0x004B));
            ansiToUnicode[76].set("L", (char) (0x004C));
            ansiToUnicode[77].set("M", (char) (0x004D));
            ansiToUnicode[78].set("N", (char) (0x004E));
            ansiToUnicode[79].set("O", (char) (0x004F));
            ansiToUnicode[80].set("P", (char) (0x0050));
            ansiToUnicode[81].set("Q", (char) (0x0051));
            ansiToUnicode[82].set("R", (char) (0x0052));
            ansiToUnicode[83].set("S", (char) (0x0053));
            ansiToUnicode[84].set("T", (char) (0x0054));
            ansiToUnicode[85].set("U", (char) (0x0055));
            ansiToUnicode[86].set("V", (char) (0x0056));
            ansiToUnicode[87].set("W", (char) (0x0057));
            ansiToUnicode[88].set("X", (char) (0x0058));
            ansiToUnicode[89].set("Y", (char) (0x0059));
            ansiToUnicode[90].set("Z", (char) (0x005A));
            ansiToUnicode[91].set("bracketleft", (char) (0x005B));
            ansiToUnicode[92].set("backslash", (char) (0x005C));
            ansiToUnicode[93].set("bracketright", (char) (0x005D));
            ansiToUnicode[94].set("asciicircum", (char) (0x005E));
            ansiToUnicode[95].set("underscore", (char) (0x005F));
            ansiToUnicode[96].set("grave", (char) (0x0060));
            // 97 to 122 are the lowercase letters, each 32 above its uppercase form at 65 to 90.
            ansiToUnicode[97].set("a", (char) (0x0061));
            ansiToUnicode[98].set("b", (char) (0x0062));
            ansiToUnicode[99].set("c", (char) (0x0063));
            ansiToUnicode[100].set("d", (char) (0x0064));
            ansiToUnicode[101].set("e", (char) (0x0065));
            ansiToUnicode[102].set("f", (char) (0x0066));
            ansiToUnicode[103].set("g", (char) (0x0067));
            ansiToUnicode[104].set("h", (char) (0x0068));
            ansiToUnicode[105].set("i", (char) (0x0069));
            ansiToUnicode[106].set("j", (char) (0x006A));
            ansiToUnicode[107].set("k", (char) (0x006B));
            ansiToUnicode[108].set("l", (char) (0x006C));
            ansiToUnicode[109].set("m", (char) (0x006D));
            ansiToUnicode[110].set("n", (char) (0x006E));
            ansiToUnicode[111].set("o", (char) (0x006F));
            ansiToUnicode[112].set("p", (char) (0x0070));
            ansiToUnicode[113].set("q", (char) (0x0071));
            ansiToUnicode[114].set("r", (char) (0x0072));
            ansiToUnicode[115].set("s", (char) (0x0073));
            ansiToUnicode[116].set("t", (char) (0x0074));
            ansiToUnicode[117].set("u", (char) (0x0075));
            ansiToUnicode[118].set("v", (char) (0x0076));
            ansiToUnicode[119].set("w", (char) (0x0077));
            ansiToUnicode[120].set("x", (char) (0x0078));
            ansiToUnicode[121].set("y", (char) (0x0079));
            ansiToUnicode[122].set("z", (char) (0x007A));
            ansiToUnicode[123].set("braceleft", (char) (0x007B));
            ansiToUnicode[124].set("bar", (char) (0x007C));
            ansiToUnicode[125].set("braceright", (char) (0x007D));
            ansiToUnicode[126].set("asciitilde", (char) (0x007E));
            // Code 127 is mapped to the bullet glyph rather than to a control character.
            ansiToUnicode[127].set("bullet", (char) (0x2022));
            // Codes 128 to 159 map to Unicode values that differ from the code. For example, 128
            // gives 0x20AC, which getUnicodeForAnsi returns as the int 8364.
            ansiToUnicode[128].set("Euro", (char) (0x20AC));
            // 129, 141, 143, 144 and 157 reuse the bullet name and value, like 127 and 149, so the
            // reverse lookup in Type1FileReader yields several ANSI codes for 0x2022.
            ansiToUnicode[129].set("bullet", (char) (0x2022));
            ansiToUnicode[130].set("quotesinglbase", (char) (0x201A));
            ansiToUnicode[131].set("florin", (char) (0x0192));
            ansiToUnicode[132].set("quotedblbase", (char) (0x201E));
            ansiToUnicode[133].set("ellipsis", (char) (0x2026));
            ansiToUnicode[134].set("dagger", (char) (0x2020));
            ansiToUnicode[135].set("daggerdbl", (char) (0x2021));
            ansiToUnicode[136].set("circumflex", (char) (0x02C6));
            ansiToUnicode[137].set("perthousand", (char) (0x2030));
            ansiToUnicode[138].set("Scaron", (char) (0x0160));
            ansiToUnicode[139].set("guilsinglleft", (char) (0x2039));
            ansiToUnicode[140].set("OE", (char) (0x0152));
            ansiToUnicode[141].set("bullet", (char) (0x2022));
            ansiToUnicode[142].set("Zcaron", (char) (0x017D));
            ansiToUnicode[143].set("bullet", (char) (0x2022));
            ansiToUnicode[144].set("bullet", (char) (0x2022));
            // 145 to 148 are the curly single and double quotation marks.
            ansiToUnicode[145].set("quoteleft", (char) (0x2018));
            ansiToUnicode[146].set("quoteright", (char) (0x2019));
            ansiToUnicode[147].set("quotedblleft", (char) (0x201C));
            ansiToUnicode[148].set("quotedblright", (char) (0x201D));
            ansiToUnicode[149].set("bullet", (char) (0x2022));
            // 150 and 151 are the en and em dashes, named endash and emdash.
            ansiToUnicode[150].set("endash", (char) (0x2013));
            ansiToUnicode[151].set("emdash", (char) (0x2014));
            ansiToUnicode[152].set("tilde", (char) (0x02DC));
            ansiToUnicode[153].set("trademark", (char) (0x2122));
            ansiToUnicode[154].set("scaron", (char) (0x0161));
            ansiToUnicode[155].set("guilsinglright", (char) (0x203A));
            ansiToUnicode[156].set("oe", (char) (0x0153));
            ansiToUnicode[157].set("bullet", (char) (0x2022));
            ansiToUnicode[158].set("zcaron", (char) (0x017E));
            // 159 closes the range whose values are not equal to their code.
            ansiToUnicode[159].set("Ydieresis", (char) (0x0178));
            // 160 reuses the name "space" and the value 0x0020, so it and code 32 share one
            // reverse-map entry.
            ansiToUnicode[160].set("space", (char) (0x0020));
            // From 161 to 255, each Unicode value equals its code; for example, 233 gives 0x00E9.
            ansiToUnicode[161].set("exclamdown", (char) (0x00A1));
            ansiToUnicode[162].set("cent", (char) (0x00A2));
            ansiToUnicode[163].set("sterling", (char) (0x00A3));
            ansiToUnicode[164].set("currency", (char) (0x00A4));
            ansiToUnicode[165].set("yen", (char) (0x00A5));
            ansiToUnicode[166].set("brokenbar", (char) (0x00A6));
            ansiToUnicode[167].set("section", (char) (0x00A7));
            ansiToUnicode[168].set("dieresis", (char) (0x00A8));
            ansiToUnicode[169].set("copyright", (char) (0x00A9));
            ansiToUnicode[170].set("ordfeminine", (char) (0x00AA));
            ansiToUnicode[171].set("guillemotleft", (char) (0x00AB));
            ansiToUnicode[172].set("logicalnot", (char) (0x00AC));
            // 173 uses the name "hyphen" like code 45 but keeps its own value 0x00AD. The two
            // codes therefore share a name but land in different reverse-map entries.
            ansiToUnicode[173].set("hyphen", (char) (0x00AD));
            ansiToUnicode[174].set("registered", (char) (0x00AE));
            ansiToUnicode[175].set("macron", (char) (0x00AF));
            ansiToUnicode[176].set("degree", (char) (0x00B0));
            ansiToUnicode[177].set("plusminus", (char) (0x00B1));
            ansiToUnicode[178].set("twosuperior", (char) (0x00B2));
            ansiToUnicode[179].set("threesuperior", (char) (0x00B3));
            ansiToUnicode[180].set("acute", (char) (0x00B4));
            ansiToUnicode[181].set("mu", (char) (0x00B5));
            ansiToUnicode[182].set("paragraph", (char) (0x00B6));
            ansiToUnicode[183].set("periodcentered", (char) (0x00B7));
            ansiToUnicode[184].set("cedilla", (char) (0x00B8));
            ansiToUnicode[185].set("onesuperior", (char) (0x00B9));
            ansiToUnicode[186].set("ordmasculine", (char) (0x00BA));
            ansiToUnicode[187].set("guillemotright", (char) (0x00BB));
            ansiToUnicode[188].set("onequarter", (char) (0x00BC));
            ansiToUnicode[189].set("onehalf", (char) (0x00BD));
            ansiToUnicode[190].set("threequarters", (char) (0x00BE));
            ansiToUnicode[191].set("questiondown", (char) (0x00BF));
            // 192 to 223 hold the uppercase accented Latin letters, with multiply at 215 and
            // germandbls at 223.
            ansiToUnicode[192].set("Agrave", (char) (0x00C0));
            ansiToUnicode[193].set("Aacute", (char) (0x00C1));
            ansiToUnicode[194].set("Acircumflex", (char) (0x00C2));
            ansiToUnicode[195].set("Atilde", (char) (0x00C3));
            ansiToUnicode[196].set("Adieresis", (char) (0x00C4));
            ansiToUnicode[197].set("Aring", (char) (0x00C5));
            ansiToUnicode[198].set("AE", (char) (0x00C6));
            ansiToUnicode[199].set("Ccedilla", (char) (0x00C7));
            ansiToUnicode[200].set("Egrave", (char) (0x00C8));
            ansiToUnicode[201].set("Eacute", (char) (0x00C9));
            ansiToUnicode[202].set("Ecircumflex", (char) (0x00CA));
            ansiToUnicode[203].set("Edieresis", (char) (0x00CB));
            ansiToUnicode[204].set("Igrave", (char) (0x00CC));
            ansiToUnicode[205].set("Iacute", (char) (0x00CD));
            ansiToUnicode[206].set("Icircumflex", (char) (0x00CE));
            ansiToUnicode[207].set("Idieresis", (char) (0x00CF));
            ansiToUnicode[208].set("Eth", (char) (0x00D0));
            ansiToUnicode[209].set("Ntilde", (char) (0x00D1));
            ansiToUnicode[210].set("Ograve", (char) (0x00D2));
            ansiToUnicode[211].set("Oacute", (char) (0x00D3));
            ansiToUnicode[212].set("Ocircumflex", (char) (0x00D4));
            ansiToUnicode[213].set("Otilde", (char) (0x00D5));
            ansiToUnicode[214].set("Odieresis", (char) (0x00D6));
            ansiToUnicode[215].set("multiply", (char) (0x00D7));
            ansiToUnicode[216].set("Oslash", (char) (0x00D8));
            ansiToUnicode[217].set("Ugrave", (char) (0x00D9));
            ansiToUnicode[218].set("Uacute", (char) (0x00DA));
            ansiToUnicode[219].set("Ucircumflex", (char) (0x00DB));
            ansiToUnicode[220].set("Udieresis", (char) (0x00DC));
            ansiToUnicode[221].set("Yacute", (char) (0x00DD));
            ansiToUnicode[222].set("Thorn", (char) (0x00DE));
            ansiToUnicode[223].set("germandbls", (char) (0x00DF));
            // 224 to 255 mirror 192 to 223 in lowercase, 32 codes higher. The exceptions are
            // divide at 247, opposite multiply, and ydieresis at 255, opposite germandbls.
            ansiToUnicode[224].set("agrave", (char) (0x00E0));
            ansiToUnicode[225].set("aacute", (char) (0x00E1));
            ansiToUnicode[226].set("acircumflex", (char) (0x00E2));
            ansiToUnicode[227].set("atilde", (char) (0x00E3));
            ansiToUnicode[228].set("adieresis", (char) (0x00E4));
            ansiToUnicode[229].set("aring", (char) (0x00E5));
            ansiToUnicode[230].set("ae", (char) (0x00E6));
            ansiToUnicode[231].set("ccedilla", (char) (0x00E7));
            ansiToUnicode[232].set("egrave", (char) (0x00E8));
            ansiToUnicode[233].set("eacute", (char) (0x00E9));
            ansiToUnicode[234].set("ecircumflex", (char) (0x00EA));
            ansiToUnicode[235].set("edieresis", (char) (0x00EB));
            ansiToUnicode[236].set("igrave", (char) (0x00EC));
            ansiToUnicode[237].set("iacute", (char) (0x00ED));
            ansiToUnicode[238].set("icircumflex", (char) (0x00EE));
            ansiToUnicode[239].set("idieresis", (char) (0x00EF));
            ansiToUnicode[240].set("eth", (char) (0x00F0));
            ansiToUnicode[241].set("ntilde", (char) (0x00F1));
            ansiToUnicode[242].set("ograve", (char) (0x00F2));
            ansiToUnicode[243].set("oacute", (char) (0x00F3));
            ansiToUnicode[244].set("ocircumflex", (char) (0x00F4));
            ansiToUnicode[245].set("otilde", (char) (0x00F5));
            ansiToUnicode[246].set("odieresis", (char) (0x00F6));
            ansiToUnicode[247].set("divide", (char) (0x00F7));
            ansiToUnicode[248].set("oslash", (char) (0x00F8));
            ansiToUnicode[249].set("ugrave", (char) (0x00F9));
            ansiToUnicode[250].set("uacute", (char) (0x00FA));
            ansiToUnicode[251].set("ucircumflex", (char) (0x00FB));
            ansiToUnicode[252].set("udieresis", (char) (0x00FC));
            ansiToUnicode[253].set("yacute", (char) (0x00FD));
            ansiToUnicode[254].set("thorn", (char) (0x00FE));
            // 255 is the last slot, so size() returns 256.
            ansiToUnicode[255].set("ydieresis", (char) (0x00FF));
        }


        /// <summary>
        /// Returns the stored char widened to int; any ansi outside 0 to 255 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static int getUnicodeForAnsi(int ansi)
        {
            return ansiToUnicode[ansi]._uni;
        }

        /// <summary>
        /// Always 256, the array length fixed by the static constructor, so loops that stop below
        /// size() cover codes up to 255.
        /// </summary>
        public static int size()
        {
            return ansiToUnicode.Length;
        }

        /// <summary>
        /// Returns "notdef" for codes 0 to 31 and the glyph name for every other code; out-of-range
        /// codes fail as in getUnicodeForAnsi.
        /// </summary>
        public static string getUnicodeNameForAnsi(int ansi)
        {
            return ansiToUnicode[ansi]._name;
        }
    }
}
