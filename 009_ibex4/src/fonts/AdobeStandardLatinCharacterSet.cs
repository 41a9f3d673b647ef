/*
 * Holds a fixed set of glyph names and answers whether a given name belongs to it. The set is
 * built once, when the class is first used, by splitting one long string on single spaces.
 * contains is the only way in, and it does a plain lookup with no other state involved.
 */
using System.Collections.Generic;

namespace ibex4.fonts
{
    /// <summary>
    /// The glyph names of Adobe's standard Latin character set. A font whose encoded glyphs all
    /// fall in it is flagged nonsymbolic (Adobe roman) in its font descriptor.
    /// </summary>
    internal static class AdobeStandardLatinCharacterSet
    {
        /// <summary>
        /// Each segment of the joined string ends in a space before the next one begins, so Split('
        /// ') yields one name per word. A doubled or trailing space would add an empty-string
        /// entry. The default string comparer is ordinal and case-sensitive, so "A" and "a" are
        /// separate members.
        /// </summary>
        private static readonly HashSet<string> _names = new HashSet<string>(
            ("space exclam quotedbl numbersign dollar percent ampersand quoteright parenleft parenright asterisk plus comma hyphen period slash " +
             "zero one two three four five six seven eight nine colon semicolon less equal greater question at " +
             "A B C D E F G H I J K L M N O P Q R S T U V W X Y Z bracketleft backslash bracketright asciicircum underscore quoteleft " +
             "a b c d e f g h i j k l m n o p q r s t u v w x y z braceleft bar braceright asciitilde " +
             "exclamdown cent sterling fraction yen florin section currency quotesingle quotedblleft guillemotleft guilsinglleft guilsinglright fi fl " +
             "endash dagger daggerdbl periodcentered paragraph bullet quotesinglbase quotedblbase quotedblright guillemotright ellipsis perthousand questiondown " +
             "grave acute circumflex tilde macron breve dotaccent dieresis ring cedilla hungarumlaut ogonek caron emdash " +
             "AE ordfeminine Lslash Oslash OE ordmasculine ae dotlessi lslash oslash oe germandbls " +
             "Aacute Acircumflex Adieresis Agrave Aring Atilde Ccedilla Eacute Ecircumflex Edieresis Egrave Eth Iacute Icircumflex Idieresis Igrave " +
             "Ntilde Oacute Ocircumflex Odieresis Ograve Otilde Scaron Thorn Uacute Ucircumflex Udieresis Ugrave Yacute Ydieresis Zcaron " +
             "aacute acircumflex adieresis agrave aring atilde ccedilla eacute ecircumflex edieresis egrave eth iacute icircumflex idieresis igrave " +
             "ntilde oacute ocircumflex odieresis ograve otilde scaron thorn uacute ucircumflex udieresis ugrave yacute ydieresis zcaron " +
             "brokenbar copyright degree divide logicalnot minus mu multiply onehalf onequarter onesuperior plusminus registered " +
             "threequarters threesuperior twosuperior trademark Euro").Split(' '));

        public static bool contains(string name)
        {
            // Matching is exact: "Space" or "space " is not found. A null name gives false rather
            // than throwing.
            return _names.Contains(name);
        }
    }
}
