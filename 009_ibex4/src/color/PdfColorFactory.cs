/*
 * Turns an FOColour into the numeric color vector a PDF renderer needs, with components as
 * fractions of RGB_RANGE. getColorVector picks the CMYK or RGB path from the rendering context's
 * document color space. The RGB path accepts three- or six-digit hash colors, rgb() or rgb-icc()
 * with plain numbers or percentages, and named colors looked up in cachedRGBColors, which the
 * static constructor fills once. On that path the FOColour modifier lightens or darkens the
 * components before they are scaled. The CMYK path reads only rgb-icc() values and returns three
 * RGB fractions, four CMYK values, four zeros or null. Parse failures are logged and fall back to
 * red or to zero vectors.
 */
using System;

using ibex4.formattingobjects;
using ibex4.regularex;
using ibex4.constants;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.collections;
using ibex4.logging;
using System.Text;

namespace ibex4.color
{

    /// <summary>
    /// One named color: its components on the 0–255 scale plus the string that compute built from
    /// them. Entries are created only by precompute.
    /// </summary>
    class PreCalculatedColor
    {
        /// <summary>
        /// Built by compute(r, g, b): a leading space, then the three components divided by
        /// RGB_RANGE and separated by single spaces.
        /// </summary>
        public string value;
        /// <summary>
        /// Components stay on the 0–255 scale. getColorVectorRGB applies the shade modifier to
        /// these values before dividing by RGB_RANGE.
        /// </summary>
        public float red;
        public float green;
        public float blue;
    }
    /// <summary>
    /// Works only through static members; the private constructor blocks instances, and the shared
    /// state is the two static tables.
    /// </summary>
    class PDFColorFactory
    {
        /// <summary>
        /// Divisor that maps 0–255 components into 0.0–1.0 vector entries: 255 gives 1.0 and 128
        /// gives about 0.502.
        /// </summary>
        public const float RGB_RANGE = 255.0f;
        // Making them lighter or darker
        public const float LIGHTER_DARKER = 0.35f;
        
        /// <summary>
        /// The rgb-icc check in getColorVectorCMYK needs at least five split fields, indexes 0 to
        /// 4, because the rgb or cmyk keyword sits at index 4.
        /// </summary>
        public const int PARTSREQUIREDFORRGB = 5;
        /// <summary>
        /// getColorVectorCMYK splits the value into comma and parenthesis separated fields. The cmyk branch needs all
        /// nine, with the components at indexes 5 to 8.
        /// </summary>
        public const int PARTSREQUIREDFORCMYK = 9;

        /// <summary>
        /// Private, so no instance can be made and callers use the static methods.
        /// </summary>
        private PDFColorFactory()
        {
        }

        /// <summary>
        /// Keyed by lowercase color name. Lookups pass FOColour.getValue, which lowercases, so
        /// "Blue" finds the "blue" entry.
        /// </summary>
        public static ExtendedMap<object, PreCalculatedColor> cachedRGBColors = new ExtendedMap<object, PreCalculatedColor>();
        /// <summary>
        /// Values are the space-separated strings from compute(c, m, y, k), keyed by color name.
        /// </summary>
        public static ExtendedMap<object, object> cachedCMYKColors = new ExtendedMap<object, object>();

        /// <summary>
        /// Runs once, before the first use of the class, so both tables are filled before
        /// getColorVectorRGB reads cachedRGBColors. Components of 255 are written as RGB_RANGE.
        /// </summary>
        static PDFColorFactory()
        {
            cachedRGBColors.Add("black", precompute(0.0f, 0.0f, 0.0f));
            cachedRGBColors.Add("red", precompute(RGB_RANGE, 0.0f, 0.0f));
            cachedRGBColors.Add("blue", precompute(0.0f, 0.0f, RGB_RANGE));
            cachedRGBColors.Add("aliceblue", precompute(240.0f, 248.0f, RGB_RANGE));
            cachedRGBColors.Add("antiquewhite", precompute(250.0f, 235.0f, 215.0f));
            cachedRGBColors.Add("aqua", precompute(0.0f, RGB_RANGE, RGB_RANGE));
            cachedRGBColors.Add("aquamarine", precompute(127.0f, RGB_RANGE, 212.0f));
            cachedRGBColors.Add("azure", precompute(240.0f, RGB_RANGE, RGB_RANGE));
            cachedRGBColors.Add("beige", precompute(245.0f, 245.0f, 220.0f));
            cachedRGBColors.Add("bisque", precompute(RGB_RANGE, 228.0f, 196.0f));
            cachedRGBColors.Add("blanchedalmond", precompute(RGB_RANGE, 235.0f, 205.0f));
            cachedRGBColors.Add("blueviolet", precompute(138.0f, 43.0f, 226.0f));
            cachedRGBColors.Add("brown", precompute(165.0f, 42.0f, 42.0f));
            cachedRGBColors.Add("burlywood", precompute(222.0f, 184.0f, 135.0f));
            cachedRGBColors.Add("cadetblue", precompute(95.0f, 158.0f, 160.0f));
            cachedRGBColors.Add("chartreuse", precompute(127.0f, RGB_RANGE, 0.0f));
            cachedRGBColors.Add("chocolate", precompute(210.0f, 105.0f, 30.0f));
            cachedRGBColors.Add("coral", precompute(RGB_RANGE, 127.0f, 80.0f));
            cachedRGBColors.Add("cornflowerblue", precompute(100.0f, 149.0f, 237.0f));
            cachedRGBColors.Add("cornsilk", precompute(RGB_RANGE, 248.0f, 220.0f));
            cachedRGBColors.Add("crimson", precompute(220.0f, 20.0f, 60.0f));
            cachedRGBColors.Add("cyan", precompute(0.0f, RGB_RANGE, RGB_RANGE));
            cachedRGBColors.Add("darkblue", precompute(0.0f, 0.0f, 139.0f));
            cachedRGBColors.Add("darkcyan", precompute(0.0f, 139.0f, 139.0f));
            cachedRGBColors.Add("darkgoldenrod", precompute(184.0f, 134.0f, 11.0f));
            cachedRGBColors.Add("darkgray", precompute(169.0f, 169.0f, 169.0f));
            cachedRGBColors.Add("darkgreen", precompute(0.0f, 100.0f, 0.0f));
            // Gray and grey spellings are separate keys with identical components, so either
            // spelling resolves to the same vector.
            cachedRGBColors.Add("darkgrey", precompute(169.0f, 169.0f, 169.0f));
            cachedRGBColors.Add("darkkhaki", precompute(189.0f, 183.0f, 107.0f));
            cachedRGBColors.Add("darkmagenta", precompute(139.0f, 0.0f, 139.0f));
            cachedRGBColors.Add("darkolivegreen", precompute(85.0f, 107.0f, 47.0f));
            cachedRGBColors.Add("darkorange", precompute(RGB_RANGE, 140.0f, 0.0f));
            cachedRGBColors.Add("darkorchid", precompute(153.0f, 50.0f, 204.0f));
            cachedRGBColors.Add("darkred", precompute(139.0f, 0.0f, 0.0f));
            cachedRGBColors.Add("darksalmon", precompute(233.0f, 150.0f, 122.0f));
            cachedRGBColors.Add("darkseagreen", precompute(143.0f, 188.0f, 143.0f));
            cachedRGBColors.Add("darkslateblue", precompute(72.0f, 61.0f, 139.0f));
            cachedRGBColors.Add("darkslategray", precompute(47.0f, 79.0f, 79.0f));
            cachedRGBColors.Add("darkslategrey", precompute(47.0f, 79.0f, 79.0f));
            cachedRGBColors.Add("darkturquoise", precompute(0.0f, 206.0f, 209.0f));
            cachedRGBColors.Add("darkviolet", precompute(148.0f, 0.0f, 211.0f));
            cachedRGBColors.Add("deeppink", precompute(RGB_RANGE, 20.0f, 147.0f));
            cachedRGBColors.Add("deepskyblue", precompute(0.0f, 191.0f, RGB_RANGE));
            cachedRGBColors.Add("dimgray", precompute(105.0f, 105.0f, 105.0f));
            cachedRGBColors.Add("dimgrey", precompute(105.0f, 105.0f, 105.0f));
            cachedRGBColors.Add("dodgerblue", precompute(30.0f, 144.0f, RGB_RANGE));
            cachedRGBColors.Add("firebrick", precompute(178.0f, 34.0f, 34.0f));
            cachedRGBColors.Add("floralwhite", precompute(RGB_RANGE, 250.0f, 240.0f));
            cachedRGBColors.Add("forestgreen", precompute(34.0f, 139.0f, 34.0f));
            cachedRGBColors.Add("fuchsia", precompute(RGB_RANGE, 0.0f, RGB_RANGE));
            cachedRGBColors.Add("gainsboro", precompute(220.0f, 220.0f, 220.0f));
            cachedRGBColors.Add("ghostwhite", precompute(248.0f, 248.0f, RGB_RANGE));
            cachedRGBColors.Add("gold", precompute(RGB_RANGE, 215.0f, 0.0f));
            cachedRGBColors.Add("goldenrod", precompute(218.0f, 165.0f, 32.0f));
            cachedRGBColors.Add("gray", precompute(128.0f, 128.0f, 128.0f));
            cachedRGBColors.Add("grey", precompute(128.0f, 128.0f, 128.0f));
            cachedRGBColors.Add("green", precompute(0.0f, 128.0f, 0.0f));
            cachedRGBColors.Add("greenyellow", precompute(173.0f, RGB_RANGE, 47.0f));
            cachedRGBColors.Add("honeydew", precompute(240.0f, RGB_RANGE, 240.0f));
            cachedRGBColors.Add("hotpink", precompute(RGB_RANGE, 105.0f, 180.0f));
            cachedRGBColors.Add("indianred", precompute(205.0f, 92.0f, 92.0f));
            cachedRGBColors.Add("indigo", precompute(75.0f, 0.0f, 130.0f));
            cachedRGBColors.Add("ivory", precompute(RGB_RANGE, RGB_RANGE, 240.0f));
            cachedRGBColors.Add("khaki", precompute(240.0f, 230.0f, 140.0f));
            cachedRGBColors.Add("lavender", precompute(230.0f, 230.0f, 250.0f));
            cachedRGBColors.Add("lavenderblush", precompute(RGB_RANGE, 240.0f, 245.0f));
            cachedRGBColors.Add("lawngreen", precompute(124.0f, 252.0f, 0.0f));
            cachedRGBColors.Add("lemonchiffon", precompute(RGB_RANGE, 250.0f, 205.0f));
            cachedRGBColors.Add("lightblue", precompute(173.0f, 216.0f, 230.0f));
            cachedRGBColors.Add("lightcoral", precompute(240.0f, 128.0f, 128.0f));
            cachedRGBColors.Add("lightcyan", precompute(224.0f, RGB_RANGE, RGB_RANGE));
            cachedRGBColors.Add("lightgoldenrodyellow", precompute(250.0f, 250.0f, 210.0f));
            cachedRGBColors.Add("lightgray", precompute(211.0f, 211.0f, 211.0f));
            cachedRGBColors.Add("lightgreen", precompute(144.0f, 238.0f, 144.0f));
            cachedRGBColors.Add("lightgrey", precompute(211.0f, 211.0f, 211.0f));
            cachedRGBColors.Add("lightpink", precompute(RGB_RANGE, 182.0f, 193.0f));
            cachedRGBColors.Add("lightsalmon", precompute(RGB_RANGE, 160.0f, 122.0f));
            cachedRGBColors.Add("lightseagreen", precompute(32.0f, 178.0f, 170.0f));
            cachedRGBColors.Add("lightskyblue", precompute(135.0f, 206.0f, 250.0f));
            cachedRGBColors.Add("lightslategray", precompute(119.0f, 136.0f, 153.0f));
            cachedRGBColors.Add("lightslategrey", precompute(119.0f, 136.0f, 153.0f));
            cachedRGBColors.Add("lightsteelblue", precompute(176.0f, 196.0f, 222.0f));
            cachedRGBColors.Add("lightyellow", precompute(RGB_RANGE, RGB_RANGE, 224.0f));
            cachedRGBColors.Add("lime", precompute(0.0f, RGB_RANGE, 0.0f));
            cachedRGBColors.Add("limegreen", precompute(50.0f, 205.0f, 50.0f));
            cachedRGBColors.Add("linen", precompute(250.0f, 240.0f, 230.0f));
            cachedRGBColors.Add("magenta", precompute(RGB_RANGE, 0.0f, RGB_RANGE));
            cachedRGBColors.Add("maroon", precompute(128.0f, 0.0f, 0.0f));
            cachedRGBColors.Add("mediumaquamarine", precompute(102.0f, 205.0f, 170.0f));
            cachedRGBColors.Add("mediumblue", precompute(0.0f, 0.0f, 205.0f));
            cachedRGBColors.Add("mediumorchid", precompute(186.0f, 85.0f, 211.0f));
            cachedRGBColors.Add("mediumpurple", precompute(147.0f, 112.0f, 219.0f));
            cachedRGBColors.Add("mediumseagreen", precompute(60.0f, 179.0f, 113.0f));
            cachedRGBColors.Add("mediumslateblue", precompute(123.0f, 104.0f, 238.0f));
            cachedRGBColors.Add("mediumspringgreen", precompute(0.0f, 250.0f, 154.0f));
            cachedRGBColors.Add("mediumturquoise", precompute(72.0f, 209.0f, 204.0f));
            cachedRGBColors.Add("mediumvioletred", precompute(199.0f, 21.0f, 133.0f));
            cachedRGBColors.Add("midnightblue", precompute(25.0f, 25.0f, 112.0f));
            cachedRGBColors.Add("mintcream", precompute(245.0f, RGB_RANGE, 250.0f));
            cachedRGBColors.Add("mistyrose", precompute(RGB_RANGE, 228.0f, 225.0f));
            cachedRGBColors.Add("moccasin", precompute(RGB_RANGE, 228.0f, 181.0f));
            cachedRGBColors.Add("navajowhite", precompute(RGB_RANGE, 222.0f, 173.0f));
            cachedRGBColors.Add("navy", precompute(0.0f, 0.0f, 128.0f));
            cachedRGBColors.Add("oldlace", precompute(253.0f, 245.0f, 230.0f));
            cachedRGBColors.Add("olive", precompute(128.0f, 128.0f, 0.0f));
            cachedRGBColors.Add("olivedrab", precompute(107.0f, 142.0f, 35.0f));
            cachedRGBColors.Add("orange", precompute(RGB_RANGE, 165.0f, 0.0f));
            cachedRGBColors.Add("orangered", precompute(RGB_RANGE, 69.0f, 0.0f));
            cachedRGBColors.Add("orchid", precompute(218.0f, 112.0f, 214.0f));
            cachedRGBColors.Add("palegoldenrod", precompute(238.0f, 232.0f, 170.0f));
            cachedRGBColors.Add("palegreen", precompute(152.0f, 251.0f, 152.0f));
            cachedRGBColors.Add("paleturquoise", precompute(175.0f, 238.0f, 238.0f));
            cachedRGBColors.Add("palevioletred", precompute(219.0f, 112.0f, 147.0f));
            cachedRGBColors.Add("papayawhip", precompute(RGB_RANGE, 239.0f, 213.0f));
            cachedRGBColors.Add("peachpuff", precompute(RGB_RANGE, 218.0f, 185.0f));
            cachedRGBColors.Add("peru", precompute(205.0f, 133.0f, 63.0f));
            cachedRGBColors.Add("pink", precompute(RGB_RANGE, 192.0f, 203.0f));
            cachedRGBColors.Add("plum", precompute(221.0f, 160.0f, 221.0f));
            cachedRGBColors.Add("powderblue", precompute(176.0f, 224.0f, 230.0f));
            cachedRGBColors.Add("purple", precompute(128.0f, 0.0f, 128.0f));
            cachedRGBColors.Add("rosybrown", precompute(188.0f, 143.0f, 143.0f));
            cachedRGBColors.Add("royalblue", precompute(65.0f, 105.0f, 225.0f));
            cachedRGBColors.Add("saddlebrown", precompute(139.0f, 69.0f, 19.0f));
            cachedRGBColors.Add("salmon", precompute(250.0f, 128.0f, 114.0f));
            cachedRGBColors.Add("sandybrown", precompute(244.0f, 164.0f, 96.0f));
            cachedRGBColors.Add("seagreen", precompute(46.0f, 139.0f, 87.0f));
            cachedRGBColors.Add("seashell", precompute(RGB_RANGE, 245.0f, 238.0f));
            cachedRGBColors.Add("sienna", precompute(160.0f, 82.0f, 45.0f));
            cachedRGBColors.Add("silver", precompute(192.0f, 192.0f, 192.0f));
            cachedRGBColors.Add("skyblue", precompute(135.0f, 206.0f, 235.0f));
            cachedRGBColors.Add("slateblue", precompute(106.0f, 90.0f, 205.0f));
            cachedRGBColors.Add("slategray", precompute(112.0f, 128.0f, 144.0f));
            cachedRGBColors.Add("slategrey", precompute(112.0f, 128.0f, 144.0f));
            cachedRGBColors.Add("snow", precompute(RGB_RANGE, 250.0f, 250.0f));
            cachedRGBColors.Add("springgreen", precompute(0.0f, RGB_RANGE, 127.0f));
            cachedRGBColors.Add("steelblue", precompute(70.0f, 130.0f, 180.0f));
            cachedRGBColors.Add("tan", precompute(210.0f, 180.0f, 140.0f));
            cachedRGBColors.Add("teal", precompute(0.0f, 128.0f, 128.0f));
            cachedRGBColors.Add("thistle", precompute(216.0f, 191.0f, 216.0f));
            cachedRGBColors.Add("tomato", precompute(RGB_RANGE, 99.0f, 71.0f));
            cachedRGBColors.Add("turquoise", precompute(64.0f, 224.0f, 208.0f));
            cachedRGBColors.Add("violet", precompute(238.0f, 130.0f, 238.0f));
            cachedRGBColors.Add("wheat", precompute(245.0f, 222.0f, 179.0f));
            cachedRGBColors.Add("white", precompute(RGB_RANGE, RGB_RANGE, RGB_RANGE));
            cachedRGBColors.Add("whitesmoke", precompute(245.0f, 245.0f, 245.0f));
            cachedRGBColors.Add("yellow", precompute(RGB_RANGE, RGB_RANGE, 0.0f));
            cachedRGBColors.Add("yellowgreen", precompute(154.0f, 205.0f, 50.0f));

            // These components are fractions from 0 to 1 passed straight to compute(c, m, y, k);
            // unlike the RGB entries they are not divided by RGB_RANGE.
            PDFColorFactory.cachedCMYKColors.Add("black", compute(1f, 1f, 1f, 1f)); //black
            PDFColorFactory.cachedCMYKColors.Add("red", compute(0f, 1f, 0f, 0f)); //red
            PDFColorFactory.cachedCMYKColors.Add("blue", compute(.7f, 1, 0f, 0f)); //blue
        }

        /// <summary>
        /// Keeps the raw components and builds their string once, so each table entry carries both
        /// forms.
        /// </summary>
        private static PreCalculatedColor precompute(float r, float g, float b)
        {
            PreCalculatedColor color = new PreCalculatedColor();
            color.red = r;
            color.green = g;
            color.blue = b;
            color.value = compute(r, g, b);
            return color;
        }

        /// <summary>
        /// Each component is divided by RGB_RANGE and formatted with ByteHelper.NZFormat. The
        /// AppendFormat call with an empty argument array appends just the leading space, so (0, 0,
        /// 255) gives a space followed by the values 0, 0 and 1.
        /// </summary>
        private static string compute(float r, float g, float b)
        {
            String c_str_r = Convert.ToString(r / RGB_RANGE, ByteHelper.NZFormat);
            String c_str_g = Convert.ToString(g / RGB_RANGE, ByteHelper.NZFormat);
            String c_str_b = Convert.ToString(b / RGB_RANGE, ByteHelper.NZFormat);

            
            StringBuilder builder = new StringBuilder();
            builder
                .AppendFormat(" ", new object[] {})
                .Append(c_str_r).Append(" ")
                .Append(c_str_g).Append(" ")
                .Append(c_str_b);
            return builder.ToString();
        }
        /// <summary>
        /// Uses the same layout as the RGB overload but with four values that are already
        /// fractions, so nothing is divided.
        /// </summary>
        private static string compute(float c, float m, float y, float k)
        {
            String c_str_c = Convert.ToString(c, ByteHelper.NZFormat);
            String c_str_m = Convert.ToString(m, ByteHelper.NZFormat);
            String c_str_y = Convert.ToString(y, ByteHelper.NZFormat);
            String c_str_k = Convert.ToString(k, ByteHelper.NZFormat);

            StringBuilder builder = new StringBuilder();
            builder
                .Append(" ")
                .Append(c_str_c).Append(" ")
                .Append(c_str_m).Append(" ")
                .Append(c_str_y).Append(" ")
                .Append(c_str_k);

            return builder.ToString();
        }

        /// <summary>
        /// Expects "#rrggbb" and reads characters 1–2, 3–4 and 5–6 as hex, so "#ff8000" gives 255,
        /// 128, 0. A string shorter than seven characters makes Substring throw, and a non-hex pair
        /// makes Convert.ToInt32 throw.
        /// </summary>
        private static PreCalculatedColor precompute(String hexcode)
        {
            String hex_red = hexcode.Substring(1, 2);
            String hex_green = hexcode.Substring(3, 2);
            String hex_blue = hexcode.Substring(5, 2);
            int red = Convert.ToInt32(hex_red, 16);
            int green = Convert.ToInt32(hex_green, 16);
            int blue = Convert.ToInt32(hex_blue, 16);
            return precompute(red, green, blue);            
        }
        /// <summary>
        /// Parses the hex code the same way as precompute(String) but returns only the formatted
        /// string.
        /// </summary>
        private static string compute(String hexcode)
        {
            String hex_red = hexcode.Substring(1, 2);
            String hex_green = hexcode.Substring(3, 2);
            String hex_blue = hexcode.Substring(5, 2);
            int red = Convert.ToInt32(hex_red, 16);
            int green = Convert.ToInt32(hex_green, 16);
            int blue = Convert.ToInt32(hex_blue, 16);
            return compute(red, green, blue);             
        }
        /**
         * Returns the color data vector of a specific color.
         *
         * @param rc
         * @param color : The specific color.
         **/
        public static float[] getColorVector(FRenderingContext rc, FOColour color)
        {
            // The document color space set in the rendering context decides the result shape: RGB
            // gives three floats, while CMYK can give three, four or null.
            if (rc.getDocumentColorSpace() == EDocumentColorSpace.CMYK) {
                return getColorVectorCMYK(color);
            } else {
                return getColorVectorRGB(color);
            }
        }
        /// <summary>
        /// Returns components on the 0–255 scale. The array starts as red (255, 0, 0), and those
        /// values stay when the string is not a hash of at least seven characters. The string must
        /// be non-empty, because its first character is read.
        /// </summary>
        public static int[] getPartsFromHashString(string hash)
        {
            int[] v = new int[3];
            // default to red
            v[0] = 255;
            v[1] = 0;
            v[2] = 0;
            // Only the six hex digits after '#' are read, so a longer string such as "#ff000080"
            // ignores the rest.
            if (hash[0] == '#' && hash.Length >= 7)
            {
                try
                {
                    v[0] = Convert.ToInt32(hash.Substring(1, 2), 16);
                    v[1] = Convert.ToInt32(hash.Substring(3, 2), 16);
                    v[2] = Convert.ToInt32(hash.Substring(5, 2), 16);
                }
                catch (Exception n)
                {
                    // Pairs parsed before the failing one keep their values, so "#10zz00" returns
                    // 16, 0, 0: red is set, green fails, and blue keeps its default.
                    Logger.getLogger().warning("Cannot convert " + hash
                            + " to a color, using red", n);
                }
            }
            return v;
        }

        /**
         * Expand hash colors from three to six.
         *
         * @param value : The string is matched against the <em>color</em> production.
         **/
        public static String ExpandHashColor(String value)
        {
            // Only the three-digit form is changed, e.g. "#f09" becomes "#ff0099". Null, six-digit
            // and other strings are returned as given. A non-null value must have at least one
            // character, because value[0] is read.
            if (value != null) {
                if (value[0] == '#' && value.Length == 4) {
                    value = "#" + value[1] + value[1] + value[2] +
                            value[2] + value[3] + value[3];
                }
            }
            return value;
        }

        /// <summary>
        /// Reads only rgb-icc() values. Both the sRGB fallback and the cmyk keyword form are
        /// recognised by the fields that splitting produces.
        /// </summary>
        private static float[] getColorVectorCMYK(FOColour color)
        {
            /*
             * Implementation follows the CSS3 specification:
             * http://www.w3.org/TR/css3-iccprofile/#colorProf-value
             */
            float[] vector;
            ExtendedList<object> colors = new ExtendedList<object>();

            // getValue lowercases, so an input written as "RGB-ICC(" still passes the prefix check
            // below.
            String value = color.getValue();
            short modifier = color.getModifier();
            if (!value.StartsWith("rgb-icc(" ))
            {
                Logger.getLogger().warning("the color '" + value +
                        "' is not a valid CMYK color ");
                // Values that do not start with rgb-icc( give four zeros rather than null.
                return new float[4];
            }

            // Stays null unless the rgb or cmyk branch below matches, so a keyword other than
            // those two, or a cmyk value with fewer than nine fields, returns null.
            vector = null;

            // Fields are taken in the order they appear, split at '(', ',' and ')', so the
            // function name and keywords are kept alongside the numbers.
            String[] parts = value.Split(new char[] { '(', ',', ')' });

            // Example: "rgb-icc(255,0,0,cmyk,0,1,1,0)" splits into rgb-icc, 255, 0, 0, cmyk, 0, 1,
            // 1, 0 and a trailing empty field. The ten fields pass this check, and the keyword at
            // index 4 selects the cmyk branch.
            if (parts != null && parts.Length >= 5) {
                if (parts[0] == "rgb-icc") {

                    // Trimming comes after splitting, so values written with spaces, such as
                    // "rgb-icc(255, 0, 0, cmyk, ...)", still match the keywords and parse as
                    // numbers.
                    for (int i = 0; i < parts.Length; i++)
                        parts[i] = parts[i].Trim();
                    String rgb_or_cmyk = parts[4];
                    // Uses the three sRGB numbers at indexes 1 to 3, scaled by RGB_RANGE, and
                    // returns a three-element vector even though the document is CMYK.
                    if (rgb_or_cmyk == "rgb") {

                        float red = 0;
                        float green = 0;
                        float blue = 0;

                        try {
                            red = Convert.ToSingle(parts[1],
                                    ByteHelper.NZFormat);
                            green = Convert.ToSingle(parts[2],
                                    ByteHelper.NZFormat);
                            blue = Convert.ToSingle(parts[3],
                                    ByteHelper.NZFormat);
                        } catch (Exception n) {
                            Logger.getLogger().warning("Cannot convert " + value
                                    + " to a color CMYK, using red", n);
                            // Setting red to 256 gives a first entry of about 1.004. Green and
                            // blue keep whatever was parsed before the failure.
                            red = 256;
                        }
                        vector = new float[3];

                        vector[0] = red / RGB_RANGE;
                        vector[1] = green / RGB_RANGE;
                        vector[2] = blue / RGB_RANGE;
                    } else if (rgb_or_cmyk == "cmyk" && parts.Length >= 9) {
                        float cyan = 0;
                        float magenta = 0;
                        float yellow = 0;
                        float black = 0;

                        try {
                            cyan = Convert.ToSingle(parts[5],
                                    ByteHelper.NZFormat);
                            magenta = Convert.ToSingle(parts[6],
                                    ByteHelper.NZFormat);
                            yellow = Convert.ToSingle(parts[7],
                                    ByteHelper.NZFormat);
                            black = Convert.ToSingle(parts[8],
                                    ByteHelper.NZFormat);
                        } catch (Exception n) {
                            Logger.getLogger().warning("Cannot convert " + value
                                    + " to a color CMYK, using red", n);
                            // Magenta becomes 256 and goes into the vector unscaled. Components
                            // parsed before the failing one keep their values.
                            magenta = 256;
                        }
                        vector = new float[4];

                        vector[0] = cyan;
                        vector[1] = magenta;
                        vector[2] = yellow;
                        vector[3] = black;
                    }
                }
            }
            return vector;
        }

        /// <summary>
        /// Collects up to max_parts plain numbers in order of appearance; slots with no match stay
        /// null. "rgb(255, 0, 128)" gives "255", "0", "128", and a percentage such as "50%" yields
        /// "50" because the match stops before '%'.
        /// </summary>
        private static string[] getNumbersUsingRegex(string color_value, int max_parts)
        {
            string[] retval = new string[max_parts];
            /*
             * Number. http://www.w3.org/TR/CSS21/grammar.html#scanner
             */
            RegexWrapper rw = new RegexWrapper(@"-?\d+(\.\d*)?|\.\d+");
            RegexMatchIterator rmi = rw.getMatchIterator(color_value);
            int i = 0;
            while (rmi.more() && i < retval.Length) {
                retval[i++] = rmi.getValue("0");
                rmi.next();
            }
            return retval;
        }
        /// <summary>
        /// Same as getNumbersUsingRegex, but only numbers followed by '%' match: "rgb(100%,50%,0%)"
        /// gives "100%", "50%", "0%", and "rgb(255,0,0)" leaves all three slots null.
        /// </summary>
        private static string[] getNumbersUsingRegexWithPercentages(string color_value, int max_parts)
        {
            string[] retval = new string[max_parts];
            /*
             * Number. http://www.w3.org/TR/CSS21/grammar.html#scanner
             */
            RegexWrapper rw = new RegexWrapper(@"-?\d+(\.\d*)?%|\.\d+%");
            RegexMatchIterator rmi = rw.getMatchIterator(color_value);
            int i = 0;
            while (rmi.more() && i < retval.Length) {
                retval[i++] = rmi.getValue("0");
                rmi.next();
            }
            return retval;
        }
        /**
         * Returns the color data vector of a specific color in the RGB color-space.
         *
         * @param color : The specific color.
         **/
        private static float[] getColorVectorRGB(FOColour color)
        {
            // Three zeros is the result for a null color, a null value, swallowed parse errors and
            // unknown names.
            float[] vector = new float[3];

            if (color == null) {
                return vector;
            }

            String value = color.getValue();
            short modifier = color.getModifier();
            
            if (value == null) {
                return vector;
            }

            // Expanding before the length test lets "#f09" take the six-digit branch as "#ff0099".
            value = ExpandHashColor(value);
            value = value.Trim();

            /*
             * Implementation follows the CSS1 specification:
             * http://www.w3.org/TR/REC-CSS1#units
             */

            if (value[0] == '#' && value.Length >= 7) {
                //  6-digit RGB notation (#FF0090).
                float red = 0;
                float green = 0;
                float blue = 0;

                // Example: "#FF0090", lowercased by getValue to "#ff0090", gives 255, 0, 144, so
                // the unmodified vector is 1.0, 0.0 and about 0.565.
                try {
                    red = Convert.ToInt32(
                            value.Substring(1, 2), 16);
                    green = Convert.ToInt32(
                            value.Substring(3, 2), 16);
                    blue = Convert.ToInt32(
                            value.Substring(5, 2), 16);
                } catch (Exception n) {
                    Logger.getLogger().warning("Cannot convert " + value
                            + " to a color, using red", n);
                    // Red falls back to 256, and green and blue keep whatever was parsed before
                    // the failure.
                    red = 256;
                }

                //Always lighten or darken the color
                //irrespective of what modifier is specified-
                if (modifier > 0) {
                    // Lighter divides by LIGHTER_DARKER and caps at 256. A component of 64 becomes
                    // about 182.9, or 0.717 after scaling, and any component above 89.6 reaches
                    // the cap.
                    red   = Math.Min(256, red   / LIGHTER_DARKER);
                    green = Math.Min(256, green / LIGHTER_DARKER);
                    blue  = Math.Min(256, blue  / LIGHTER_DARKER);
                } else if (modifier < 0) {
                    // Darker multiplies by LIGHTER_DARKER: 200 becomes 70, about 0.275 after
                    // scaling, and 255 becomes 89.25.
                    red   = Math.Max(0, red   * LIGHTER_DARKER);
                    green = Math.Max(0, green * LIGHTER_DARKER);
                    blue  = Math.Max(0, blue  * LIGHTER_DARKER);
                }

                //Convert the RGB values, in double between 0 - 256
                //to fractional float values between 0.0f to 1.0f
                vector[0] = red / RGB_RANGE;
                vector[1] = green / RGB_RANGE;
                vector[2] = blue / RGB_RANGE;
            } else if (value.StartsWith("rgb(" ) || value.StartsWith("rgb-icc(" )) {
                //  RGB color or percentage notation; of rgb-icc the first three numbers, its sRGB fallback.

                String[] val_with_pers = getNumbersUsingRegexWithPercentages(value, 3);
                // Counts how many of the three slots actually received a percentage match.
                int recvd_vals_with_pers = 0;
                // Copy and count
                if (val_with_pers != null) {
                    for (int i = 0; i < val_with_pers.Length; i++) {
                        if (val_with_pers[i] != null) {
                            recvd_vals_with_pers ++;
                        }
                    }
                }
                // Percentages are used only when all three numbers carry '%'. Otherwise all three
                // are re-read as plain numbers, so "rgb(255, 50%, 0)" becomes 255, 50, 0. For
                // rgb-icc this picks the first three numbers, its sRGB fallback.
                if(val_with_pers == null || val_with_pers.Length != 3 || recvd_vals_with_pers != 3) {
                    val_with_pers = getNumbersUsingRegex(value, 3);
                }

                try {

                    float red = 0;
                    float green = 0;
                    float blue = 0;

                    // If fewer than three numbers were found, the null slot throws here. The outer
                    // catch swallows the exception, and the vector stays at zeros.
                    for (int i = 0; val_with_pers != null && i < val_with_pers.Length; i++) {
                        if (val_with_pers[i].EndsWith("%")) {
                            //Percentage value
                            //Convert the percentage value to the corresponding
                            //integer value
                            val_with_pers[i] =
                                    val_with_pers[i].Substring(
                                            0, val_with_pers[i].Length - 1);
                            try {
                                float n = Convert.ToSingle(
                                        val_with_pers[i], ByteHelper.NZFormat);
                                // Scales a percentage to 0–256 and truncates it: 50% gives 128,
                                // 100% gives 256, and 33.3% gives 85.
                                n = (n * 256) / 100;
                                val_with_pers[i] = Convert.ToString((int) n);
                            } catch (Exception) {
                                /* Ignored */
                            }
                        }
                    }

                    try {
                        // Parsing a string with Convert.ToInt32 accepts whole numbers only, so a
                        // value like "12.5" fails here and the red fallback applies.
                        red = Convert.ToInt32(val_with_pers[0], ByteHelper.NZFormat);
                        green = Convert.ToInt32(val_with_pers[1], ByteHelper.NZFormat);
                        blue = Convert.ToInt32(val_with_pers[2], ByteHelper.NZFormat);
                    } catch (Exception) {
                        Logger.getLogger().warning("Cannot convert " + value
                                + " to a color, using red");
                        red = 256;
                    }

                    //Always lighten or darken the color
                    //irrespective of what modifier is specified-
                    if (modifier > 0) {
                        // Lightening on this path uses the same formula and cap as the hash
                        // branch.
                        red   = Math.Min(256, red   / LIGHTER_DARKER);
                        green = Math.Min(256, green / LIGHTER_DARKER);
                        blue  = Math.Min(256, blue  / LIGHTER_DARKER);
                    } else if (modifier < 0) {
                        red   = Math.Max(0, red   * LIGHTER_DARKER);
                        green = Math.Max(0, green * LIGHTER_DARKER);
                        blue  = Math.Max(0, blue  * LIGHTER_DARKER);
                    }

                    //Convert the RGB values, in double between 0 - 256
                    //to fractional float values between 0.0f to 1.0f        
                    vector[0] = red / RGB_RANGE;
                    vector[1] = green / RGB_RANGE;
                    vector[2] = blue / RGB_RANGE;
                } catch (Exception) {
                    
                }
            } else {
                //get the color from
                PreCalculatedColor v = (PreCalculatedColor) cachedRGBColors.getObject(color.getValue());
                // Named colors use the table components: "navy" is 0, 0, 128, giving about 0.502
                // for blue, and darker gives 44.8, about 0.176. An unknown name only logs a
                // warning and leaves zeros.
                if (v != null) {
                    float red = v.red;
                    float green = v.green;
                    float blue = v.blue;

                    //Always lighten or darken the color
                    //irrespective of what modifier is specified-
                    if (modifier > 0) {
                        red   = Math.Min(256, red   / LIGHTER_DARKER);
                        green = Math.Min(256, green / LIGHTER_DARKER);
                        blue  = Math.Min(256, blue  / LIGHTER_DARKER);
                    } else if (modifier < 0) {
                        red   = Math.Max(0, red   * LIGHTER_DARKER);
                        green = Math.Max(0, green * LIGHTER_DARKER);
                        blue  = Math.Max(0, blue  * LIGHTER_DARKER);
                    }

                    //Convert the RGB values, in double between 0 - 256
                    //to fractional float values between 0.0f to 1.0f        
                    vector[0] = red / RGB_RANGE;
                    vector[1] = green / RGB_RANGE;
                    vector[2] = blue / RGB_RANGE;
                } else {
                    Logger.getLogger().warning("the color '" + color.getValue() +
                            "' is not a valid RGB color ");
                }
            }
            // The same three-element array is returned on every RGB path, zeros wherever nothing
            // was assigned.
            return vector;    
        }
    }
}
