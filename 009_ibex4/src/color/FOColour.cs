using System;
using ibex4.properties.bases;

namespace ibex4.color
{
    /**
    * This class is used to reuse colors and maintain 
    * their shades (that is computing lighter and darker variants is done only once)
    *
    * @see ColorFactory
    */
    internal class FOColour
    {
        /**
         * The value of the color as specified by the {@link ColorInherit}
         */
        public String value = null;

        /**
         * modifier could have ONLY ONE of the three possible values -1, 0, 1.
         *
         * @see #darker()
         * @see #lighter()
         */
        public short modifier = 0;

        /**
         * @see #darker()
         * @see #lighter()
         * @see ColorFactory#make(String)
         */
        private FOColour _lighter = null;

        /**
         * @see #darker()
         * @see #lighter()
         * @see ColorFactory#make(String)
         */
        private FOColour _darker = null;

        /**
         * The main plus the shades darker (modifier = -1) and lighter
         * (modifier = 1).
         *
         * @see #_darker
         * @see #_lighter
         */
        public FOColour(string color_value, bool construct_shades)
            : base()
        {
            this.value = color_value;
            if (construct_shades)
            {
                // Shades are built with construct_shades false, so a shade has no shades of its
                // own and its darker() and lighter() return null. This stops the recursion at one
                // level.
                _darker = new FOColour(color_value, false);
                // Starting from 0, this gives -1 for the darker shade and +1 for the lighter one.
                // getColorVectorRGB scales the channels only by the sign of the modifier.
                --_darker.modifier;
                _lighter = new FOColour(color_value, false);
                ++_lighter.modifier;
            }
        }

        /**
         * Returns the value of the darker (negative) or lighter (positive) variant of this color.
         *
         * @see #modifier
         * @see #value
         */
        public short getModifier()
        {
            return modifier;
        }

        /**
         * Returns the value of the color as it would be stored in the
         * stylesheet.
         *
         * @see #value
         */
        public String getValue()
        {
            // The value is lower-cased on every read, so "Red" and "red" read the same; the field
            // itself keeps its original case. A null value stays null.
            return (value != null) ? value.ToLower() : value;
        }

        /**
         * Returns the darker variant of this color (computing the variant is
         * done only once).
         *
         * @see #_darker
         */
        public FOColour darker()
        {
            return _darker;
        }

        /**
         * Returns the lighter variant of this color (computing the variant is
         * done only once).
         *
         * @see #_lighter
         */
        public FOColour lighter()
        {
            return _lighter;
        }

        /**
         * Returns whether the color is tranparent i.e. it equals {@link ColorInherit}.
         *
         * @see ColorInherit
         */
        public Boolean getIsTransparent()
        {
            // This tests the raw field, not getValue(), so no lower-casing happens before the
            // comparison.
            return ColorInherit.TRANSPARENT.Equals(value);
        }

        /**
         * Two object are considered equal if they are both instances of
         * FOColour and their modifiers (see {@link #modifier}) are the same and
         * "black" (or "#000000") = black and "black" = "#000000" (or "black") are matched
         * their values (see {@link #value}) are equal.
         *
         * @param other: Any other FOColour instance.
         */
        public override bool Equals(System.Object other)
        {
            if (other == null || !(other is FOColour))
            {
                return false;
            }
            FOColour c = (FOColour)other;
            if (c.value == null && value != null)
            {
                return false;
            }
            //special case black = #000000 
            if ("black".Equals(value))
            {
                if ("black".Equals(c.value))
                {
                    return c.modifier == this.modifier;
                }
                else if ("#000000".Equals(c.value))
                {
                    return c.modifier == this.modifier;
                }

            }
            else if ("black".Equals(c.value))
            {
                if ("black".Equals(value))
                {
                    return c.modifier == this.modifier;
                }
                else if ("#000000".Equals(value))
                {
                    return c.modifier == this.modifier;
                }
            }
            else if (c.value == null && value == null)
            {
                return true;
            }

            // This is a case-sensitive comparison of the raw fields, so "Red" and "red" differ
            // even though getValue() returns the same text.
            return c.value.Equals(value)
                   && c.modifier == this.modifier;
        }

        /// <summary>
        /// The hash ignores modifier, so a colour and its shades share a hash.
        /// </summary>
        public override int GetHashCode() { return this.value.GetHashCode(); }
    }
}
