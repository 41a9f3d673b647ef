/*
 * Describes the non-bold oblique Courier variant for the LogicalStandardFont base class. It
 * provides fixed ascender and descender values, a width table keyed by character code, a base font
 * name, and a Windows face name flagged italic but not bold. The static constructor fills the
 * shared table once, ahead of any use, and all methods afterwards only read it. getWidthOf and
 * getSupportsCodePoint accept codes 32..255 only, and both treat a zero slot as absent. Each
 * instance registers "CoOb" as its unique name with the base class.
 */
using System;

namespace ibex4.fonts.generated
{
/// <summary>
/// Metric state is static and shared by all instances; only the base-class state set by
/// setUniqueName varies per object.
/// </summary>
class CourierOblique : LogicalStandardFont {

    /// <summary>
    /// Inclusive bounds checked before indexing; paired with the 256-slot array they keep every
    /// access within 0..255.
    /// </summary>
    private static int mincharCode = 32;
    private static int maxcharCode = 255;
    /// <summary>
    /// These metrics differ from the bold variants (629 and -157 here, against 626 and -142),
    /// giving a total extent of 629 + 157 = 786. Only ASCENDER and DESCENDER are returned by
    /// methods in this class.
    /// </summary>
    public static int ASCENDER = 629;
    public static int DESCENDER = -157;
    public static int XHEIGHT = 426;
    public static int CAPHEIGHT = 562;
    /// <summary>
    /// Per-code widths; an unassigned slot keeps the default 0 and is reported as unsupported by
    /// getSupportsCodePoint.
    /// </summary>
    private static int[] widths;

    public override int getAscender() {
        return ASCENDER;
    }

    public override int getDescender() {
        return DESCENDER;
    }

    /// <summary>
    /// Result is the width times size, truncated: code 97 at size 9 returns 5400, and at size 0.015
    /// returns (int)9.0 = 9, while 0.0165 returns (int)9.9 = 9.
    /// </summary>
    public override int getWidthOf(int ch, int glyphIndex, float size) {
        // Codes below 32 or above 255, negatives included, return 0 before the array is read,
        // which rules out an index exception.
        if (ch<mincharCode || ch>maxcharCode) {
            return 0;
        }
        // In-range codes without an assigned width, such as 129, also return 0, the same as an
        // out-of-range code.
        return (int)(widths[ch] * size);
    }

    /// <summary>
    /// Base font name specific to this variant, while the Windows face name below is shared by all
    /// three Courier variants.
    /// </summary>
    public override String getBaseFont() {
        return "Courier-Oblique";
    }

    /// <summary>
    /// As a static constructor it runs once, before any instance is built or any static member is
    /// accessed, so widths is ready before the first lookup.
    /// </summary>
    static CourierOblique () {
        // Slots 0..31 are never written; the range checks keep those codes out regardless.
        widths = new int[256];
        {
            // Writes go to separate indices, so their order is irrelevant. Every code from 32 to
            // 126 is assigned, while some upper codes, e.g. 127, 128 and 129, are not and stay 0.
            widths[32] = 600;
            widths[33] = 600;
            widths[34] = 600;
            widths[35] = 600;
            widths[36] = 600;
            widths[37] = 600;
            widths[38] = 600;
            widths[146] = 600;
            widths[40] = 600;
            widths[41] = 600;
            widths[42] = 600;
            widths[43] = 600;
            widths[44] = 600;
            widths[45] = 600;
            widths[46] = 600;
            widths[47] = 600;
            widths[48] = 600;
            widths[49] = 600;
            widths[50] = 600;
            widths[51] = 600;
            widths[52] = 600;
            widths[53] = 600;
            widths[54] = 600;
            widths[55] = 600;
            widths[56] = 600;
            widths[57] = 600;
            widths[58] = 600;
            widths[59] = 600;
            widths[60] = 600;
            widths[61] = 600;
            widths[62] = 600;
            widths[63] = 600;
            widths[64] = 600;
            widths[65] = 600;
            widths[66] = 600;
            widths[67] = 600;
            widths[68] = 600;
            widths[69] = 600;
            widths[70] = 600;
            widths[71] = 600;
            widths[72] = 600;
            widths[73] = 600;
            widths[74] = 600;
            widths[75] = 600;
            widths[76] = 600;
            widths[77] = 600;
            widths[78] = 600;
            widths[79] = 600;
            widths[80] = 600;
            widths[81] = 600;
            widths[82] = 600;
            widths[83] = 600;
            widths[84] = 600;
            widths[85] = 600;
            widths[86] = 600;
            widths[87] = 600;
            widths[88] = 600;
            widths[89] = 600;
            widths[90] = 600;
            widths[91] = 600;
            widths[92] = 600;
            widths[93] = 600;
            widths[94] = 600;
            widths[95] = 600;
            widths[145] = 600;
            widths[97] = 600;
            widths[98] = 600;
            widths[99] = 600;
            widths[100] = 600;
            widths[101] = 600;
            widths[102] = 600;
            widths[103] = 600;
            widths[104] = 600;
            widths[105] = 600;
            widths[106] = 600;
            widths[107] = 600;
            widths[108] = 600;
            widths[109] = 600;
            widths[110] = 600;
            widths[111] = 600;
            widths[112] = 600;
            widths[113] = 600;
            widths[114] = 600;
            widths[115] = 600;
            widths[116] = 600;
            widths[117] = 600;
            widths[118] = 600;
            widths[119] = 600;
            widths[120] = 600;
            widths[121] = 600;
            widths[122] = 600;
            widths[123] = 600;
            widths[124] = 600;
            widths[125] = 600;
            widths[126] = 600;
            widths[161] = 600;
            widths[162] = 600;
            widths[163] = 600;
            widths[165] = 600;
            widths[131] = 600;
            widths[167] = 600;
            widths[164] = 600;
            widths[39] = 600;
            widths[147] = 600;
            widths[171] = 600;
            widths[139] = 600;
            widths[155] = 600;
            widths[150] = 600;
            widths[134] = 600;
            widths[135] = 600;
            widths[183] = 600;
            widths[182] = 600;
            widths[149] = 600;
            widths[130] = 600;
            widths[132] = 600;
            widths[148] = 600;
            widths[187] = 600;
            widths[133] = 600;
            widths[137] = 600;
            widths[191] = 600;
            widths[96] = 600;
            widths[180] = 600;
            widths[136] = 600;
            widths[152] = 600;
            widths[175] = 600;
            widths[168] = 600;
            widths[176] = 600;
            widths[184] = 600;
            widths[151] = 600;
            widths[198] = 600;
            widths[170] = 600;
            widths[216] = 600;
            widths[140] = 600;
            widths[186] = 600;
            widths[230] = 600;
            widths[248] = 600;
            widths[156] = 600;
            widths[223] = 600;
            widths[214] = 600;
            widths[172] = 600;
            // Index 176 was set to 600 earlier in this block, so writing it again has no effect.
            widths[176] = 600;
            widths[201] = 600;
            widths[212] = 600;
            widths[251] = 600;
            widths[179] = 600;
            widths[215] = 600;
            widths[138] = 600;
            widths[219] = 600;
            widths[247] = 600;
            widths[194] = 600;
            widths[233] = 600;
            widths[250] = 600;
            widths[193] = 600;
            widths[169] = 600;
            widths[178] = 600;
            widths[202] = 600;
            widths[241] = 600;
            widths[185] = 600;
            widths[235] = 600;
            widths[246] = 600;
            widths[210] = 600;
            widths[190] = 600;
            widths[177] = 600;
            widths[240] = 600;
            widths[232] = 600;
            widths[231] = 600;
            widths[220] = 600;
            widths[213] = 600;
            widths[207] = 600;
            widths[228] = 600;
            widths[234] = 600;
            widths[208] = 600;
            widths[188] = 600;
            widths[224] = 600;
            widths[142] = 600;
            widths[205] = 600;
            widths[217] = 600;
            widths[154] = 600;
            widths[197] = 600;
            widths[199] = 600;
            widths[204] = 600;
            widths[166] = 600;
            widths[211] = 600;
            widths[245] = 600;
            widths[221] = 600;
            widths[206] = 600;
            widths[195] = 600;
            widths[218] = 600;
            widths[159] = 600;
            widths[255] = 600;
            widths[239] = 600;
            widths[196] = 600;
            widths[181] = 600;
            widths[153] = 600;
            widths[243] = 600;
            widths[226] = 600;
            widths[192] = 600;
            widths[227] = 600;
            widths[174] = 600;
            widths[252] = 600;
            widths[236] = 600;
            widths[203] = 600;
            widths[158] = 600;
            widths[225] = 600;
            widths[244] = 600;
            widths[242] = 600;
            widths[189] = 600;
            widths[249] = 600;
            widths[209] = 600;
            widths[237] = 600;
            widths[222] = 600;
            widths[200] = 600;
            widths[254] = 600;
            widths[229] = 600;
            widths[253] = 600;
            widths[238] = 600;
        }
    }

    /// <summary>
    /// The base constructor completes first, then this instance's unique name is registered.
    /// </summary>
    public CourierOblique():base() {
        // "CoOb" shares no letters pattern with "CoBo" or "CoBO", but those two differ only by
        // case, so name comparisons across the variants need to be case-sensitive.
        setUniqueName("CoOb"); 
    }

    /// <summary>
    /// Same face name as the bold variants; getWindowsIsBold and getWindowsIsItalic carry the style
    /// difference.
    /// </summary>
    public override string getWindowsName() {
        return "courier new";
    }

    public override bool getSupportsCodePoint(int code_point) {
        // Thanks to && short-circuiting, the array is read only for codes 32..255: 126 gives true,
        // 128 gives false via its zero slot, and 256 gives false before any indexing.
        return code_point >= mincharCode && code_point <= maxcharCode && widths[code_point] != 0;
    }

    /// <summary>
    /// Not bold but italic, the only flag pair of this kind among the variants sharing "courier
    /// new".
    /// </summary>
    public override bool getWindowsIsBold() { return false; }

    /// <summary>
    /// Returning true here alongside a false bold flag is what separates this variant from the bold
    /// oblique one.
    /// </summary>
    public override bool getWindowsIsItalic() { return true; }
}
}
