using System;
using ibex4.collections;

namespace ibex4.color
{
    /**
     * This class stores and produces the FOColours based on the color value specified in {@link FOColour}
     * 
     *
     * Colors are maintained here in a map with a key of 
     * from FOColour#value -> FOColour. By Using this class as the producer of the FOColour values
     * it effectively provides a cache of the values.
     *
     * @see FOColour
    */
    internal abstract class ColorFactory
    {
        /**
         * This map holds the FOColours based on the color value specified in {@link FOColour}
         * 
         *
         * Colors are maintained here in a map with a key of {@code} from FOColour#value -> FOColour
         *
         * @see #_lock
         */
        private static ExtendedMap<string, FOColour> _color_map = new ExtendedMap<string, FOColour>();

        /**
         * Locking object used to ensure a two FOColour products are not created with the same color value (see {@link #make(String)}).
         *
         * @see #_color_map
         * @see #make(String)
         */
        private readonly static object _lock = new object();

        /**
         * Make a new color from the supplied string, makes use
         * of Map of created colors.
         *
         * @param color_string: eg blue
         *
         * @see #_color_map
         */
        public static FOColour make(string color_string)
        {
            // The lookup and the insert happen under one lock, so concurrent calls with the same
            // string get the same instance.
            lock (_lock)
            {
                FOColour c;
                // The key is the exact string given, so "Blue" and "blue" are cached as separate
                // entries.
                if (_color_map.ContainsKey(color_string))
                {
                    c = _color_map[color_string];
                    return c;
                }
                else {
                    // Colours made here always carry both shades, so their darker() and lighter()
                    // are never null.
                    FOColour new_foColor = new FOColour(color_string, true);
                    _color_map[color_string] = new_foColor;
                    c = new_foColor;
                    return c;
                }
            }
        }
        /**
         * Make a new color from the supplied ints.
         *
         * @param red
         * @param green
         * @param bloue
         */
        public static FOColour make(int r, int g, int b)
        {

            // Convert.ToString(int, 16) gives unpadded lower-case hex, for example 10 gives "a".
            // The padding below turns it into "0a", so make(10, 255, 0) gives "#0aff00".
            String rr = Convert.ToString(r, 16);
            String gg = Convert.ToString(g, 16);
            String bb = Convert.ToString(b, 16);

            if (rr.Length == 1)
            {
                rr = "0" + rr;
            }
            if (gg.Length == 1)
            {
                gg = "0" + gg;
            }
            if (bb.Length == 1)
            {
                bb = "0" + bb;
            }

            String sr = (rr + gg + bb);
            String color_string = "#" + sr;

            return make(color_string);
        }
    }
}
