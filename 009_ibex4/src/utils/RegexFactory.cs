/*
 * Holds the regular-expression source strings used to recognise property values and value
 * fragments: keywords, numbers, lengths, percentages, colours, font words, urls and background
 * positions. Larger patterns are built by joining smaller ones with |, so editing a piece changes
 * every pattern that includes it. Some patterns are anchored with ^ and $ to test a whole token,
 * others are not and can match inside a longer string.
 */
namespace ibex4.utils
{
    internal abstract class RegexFactory
    {
        /// <summary>
        /// An alternation of the four relative suffixes; it is unanchored, so a match can occur
        /// anywhere in the input.
        /// </summary>
        public const string Relative = "-after|-before|-start|-end";

        // added "/" as it could be found as string value
        public const string Expression = @"[\+\-\/\*\(\)]|em|min|max|abs|round|floor|ceiling|%|" + "label-end|body-start|from-table-column";
        /// <summary>
        /// Group 1 captures a word that may start with / and end with %, and trailing whitespace is
        /// consumed outside the group, so "/12pt  " captures "/12pt".
        /// </summary>
        public const string WordFollowedByOptionalWhitespace = "(/?[a-z_\\-A-Z0-9]+%?)\\s*";
        public const string WordFollowedByOptionalWhitespaceIncludingDot = "([a-z_\\.\\-A-Z0-9]+%?)";
        /// <summary>
        /// Inside the character class, + and | are literal, so group 1 takes quoted text made of
        /// word characters, plus signs, vertical bars and whitespace.
        /// </summary>
        public const string WordsInDoubleQuotes = "(?:\"([\\w+|\\s]*)\")";

        public const string WordsInSingleQuotes = "(?:'([\\w+|\\s]*)')";
        // for Chinese compatibility - added range for U4e00 through u9fff fonts (Chinese glyphs)
        public const string WordFollowedByOptionalWhitespaceIncludingDotWithChinese = "([a-z_一-\u9FFF\\.\\-A-Z0-9]+%?)";

        public const string FontStyle = "^oblique$|^italic$|^backslant$|^roman$";
        public const string QualifiedURL = "^http://|^file://";
        /// <summary>
        /// Each alternative is anchored at the start, covering size keywords, integers with em, pt,
        /// pc or %, bare integers and dotted point values such as 10.5pt.
        /// </summary>
        public const string FontSize = "^xx\\-small$|^x\\-small$|^small$|^medium$|^large$|^x\\-large$|^xx\\-large$|^larger$|^smaller$|^\\d+em$|^\\d+pt$|^\\d+pc$|^\\d+%|^\\d+$|^[\\d|\\.]+pt$";
        public const string CommaSplit = "(.*),?";

        // Now some words
        public const string Word = "(/?[a-z_\\-A-Z0-9]+%?)\\s*" + "|" + WordsInDoubleQuotes + "|" + WordsInSingleQuotes;
        /// <summary>
        /// Each alternative has its own capture group, so an unquoted word lands in group 1, a
        /// double-quoted one in group 2 and a single-quoted one in group 3.
        /// </summary>
        public const string WordIncludingDot = "([a-z_\\.\\-A-Z0-9]+%?)" + "|" + WordsInDoubleQuotes + "|" + WordsInSingleQuotes;
        public const string FontWordsInDoubleQuotes = "(?:\"(.*)\")";
        public const string FontWordsInSingleQuotes = "(?:'(.*)')";
        public const string FontWordIncludingDot = "([a-z_\\.\\-A-Z0-9]+%?)" + "|" + FontWordsInDoubleQuotes + "|" + FontWordsInSingleQuotes;
        public const string FontWordIncludingDotWithChinese = "([a-z_一-\u9FFF\\.\\-A-Z0-9]+%?)" + "|" + FontWordsInDoubleQuotes + "|" + FontWordsInSingleQuotes;
        /// <summary>
        /// Matches a token that starts with a slash and a point or percent value, such as /14pt;
        /// only the start is anchored.
        /// </summary>
        public const string LineHeight = "^/\\d+pt|^/\\d+%";
        public const string FontVariant = "^small-caps$";
        public const string FontWeight = "^bold$|^bolder$|^lighter$|^100$|^200$|^300$|^400$|^500$|^600$|^700$|^800$|900$|^inherit$";
        /// <summary>
        /// A const may refer to constants declared further down, so the colour names and the hash
        /// code are spliced in here at compile time.
        /// </summary>
        public const string ColorRGB = Color_HTML + "|" + Color_HashCode + "|" + "rgb\\(.*\\)";
        public const string Color_HTML = "black|silver|gray|white|maroon|red|purple|fuchsia|green|lime|navy|olive|blue|teal|aqua|lightgray|lightgrey|pink|orange|magenta|cyan|transparent|yellow";
        public const string Color_HashCode = "#[0-9a-fA-F]+";
        public const string Color_RGB_Function = "rgb\\(.*\\)";
        public const string ColorCMYK = "rgb-icc\\(.*\\)";

        /// <summary>
        /// Group 1 captures an optional quote character, and \1 requires the same character before
        /// the closing parenthesis; url('a.png') and url(a.png) both leave a.png in group 2.
        /// </summary>
        public const string SRC_URL = "^url\\(\\s*(['|\"]?)(.*)\\1\\s*\\)$";
        public const int SRC_URL_CONTENT_GROUP = 2;
        public const string Repeat = "repeat|repeat-x|repeat-y|no-repeat";
        public const string BackgroundAttachment = "scroll|fixed";

        // Quickly, some lengths

        public const string LengthInString = "[0-9\\.]+|[0-9\\.]+pt|[0-9\\.]+mm|[0-9\\.]+cm|[0-9\\.]+pc|[0-9\\.]+px" +
                                       "[0-9\\.]+in";
        /// <summary>
        /// Accepts an optional minus, digits and an optional fraction, or a fraction with a leading
        /// dot: 12, -3.5, 4. and .5 all match.
        /// </summary>
        public const string Number = "-?\\d+(\\.\\d*)?|\\.\\d+";
        public const string NumberWithPercent = "-?\\d+(\\.\\d*)?%|\\.\\d+%";
        public const string NumberOnly = "^(-?\\d+(\\.\\d*)?|\\.\\d+)$";

        public const string Length =
            "^-?\\d+(\\.\\d*)?|\\.\\d+$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+pt$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+mm$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+in$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+cm$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+px$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+pc$";
        public const string BorderWidth = "^thin$" +
            "|^medium$" +
            "|^thick$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+pt$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+mm$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+in$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+cm$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+px$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+pc$";
        public const string BorderStyle = "none|hidden|dotted|dashed|solid|double|groove|ridge|inset|outset";

        /**
         * two paired cases!
         */
        public const string PercentageInString = "(?:-?\\d+(\\.\\d*)?|\\.\\d+)%";
        public const string SinglePercentage = "^(?:-?\\d+(\\.\\d*)?|\\.\\d+)%$";
        public const string PercentagePercentage = PercentageInString + "\\s+" + PercentageInString;
        public const string SingleLength = "^-?\\d+(\\.\\d*)?|\\.\\d+$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+pt$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+mm$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+in$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+cm$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+px$" +
            "|^-?\\d+(\\.\\d*)?|\\.\\d+pc$";
        public const string LengthLength = LengthInString + "\\s+" + LengthInString;
        public const string LengthPercentage = LengthInString + "\\s+" + PercentageInString;
        public const string PercentageLength = PercentageInString + "\\s+" + LengthInString;

        // background-position


        public const string TopLeftOrLeftTop = "^top\\s+left$|^left\\s+top$";
        public const string TopOrTopCenterOrCenterTop = "^top$|^top\\s+center$|^center\\s+top$";
        public const string Left = "^left$";
        public const string Right = "^right$";
        public const string Center = "^center$";
        public const string TopRightOrRightTop = "^top\\s+right$|^right\\s+top$";
        public const string LeftOrLeftCenterOrCenterLeft = Left + "|" + "left\\s+center|center\\s+left";
        public const string CenterOrCenterCenter = Center + "|" + "center\\s+center";
        public const string RightOrRightCenterOrCenterRight = Right + "|" + "right\\s+center|center\\s+right";
        public const string BottomLeftOrLeftBottom = "bottom\\s+left|left\\s+bottom";
        public const string BottomOrBottomCenterOrCenterBottom = "^bottom$" + "|" + "bottom\\s+center|center\\s+bottom";
        public const string BottomRightOrRightBottom = "bottom\\s+right|right\\s+bottom";
    }
}
