/*
 * Parses font-size values. The named sizes xx-small to xx-large become point sizes, taken from the
 * rendering-context settings or from fixed fallbacks when there is no context. smaller and larger
 * become em lengths. Any other text is tried against the shared length-percentage parsers in a
 * fixed order.
 */
using ibex4.renderer;
using ibex4.exceptions;
using ibex4.logging;
using ibex4.logical;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class FontSize : Property
    {
        public FontSize(FRenderingContext rc, ePercentRefersTo refers) : base(rc)
        {
            _percentRefersTo = refers;
        }
        /// <summary>
        /// Percentages scale the parent's font size, not the element's own.
        /// </summary>
        public override Len getPercentageOf(ObjectWithAttributes container)
        {
            return getPercentageOfFontSizeOfParent(container);
        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            // The base class gets the raw text before any keyword is translated. Each keyword
            // branch below returns once its size has been stored.
            base.setSpecified(rc, s);
            if ("xx-small".Equals(s))
            {
                // Without a rendering context, fixed fallback sizes apply, rising from 7.0pt here
                // to 20.7pt for xx-large.
                if (rc == null)
                {
                    setPts("7.0pt");
                }
                else
                {
                    setPts(rc.Settings.XX_Small);				// ignoring the xx_small inside the specified string
                }
                return;
            }
            if ("x-small".Equals(s))
            {
                if (rc == null)
                {
                    setPts("8.3pt");
                }
                else
                {
                    setPts(rc.Settings.X_Small);
                }
                return;
            }
            if ("small".Equals(s))
            {
                if (rc == null)
                {
                    setPts("10.0pt");
                }
                else
                {
                    setPts(rc.Settings.Small);
                }
                return;
            }
            if ("medium".Equals(s))
            {
                if (rc == null)
                {
                    setPts("12.0pt");
                }
                else
                {
                    setPts(rc.Settings.Medium);
                }
                return;
            }
            if ("large".Equals(s))
            {
                if (rc == null)
                {
                    setPts("14.4pt");
                }
                else
                {
                    setPts(rc.Settings.Large);
                }
                return;
            }
            if ("x-large".Equals(s))
            {
                if (rc == null)
                {
                    setPts("17.4pt");
                }
                else
                {
                    setPts(rc.Settings.X_Large);
                }
                return;
            }
            if ("xx-large".Equals(s))
            {
                if (rc == null)
                {
                    setPts("20.7pt");
                }
                else
                {
                    setPts(rc.Settings.XX_Large);
                }
                return;
            }
            // smaller is stored as an em length, a fraction of the inherited size.
            if ("smaller".Equals(s))
            {
                if (rc == null)
                {
                    set(EPropertyType.length_em, "0.8em");
                }
                else
                {
                    // The setting must end in em. Null or any other form logs a warning and stores
                    // 12pt instead.
                    if (rc.Settings.Smaller != null && rc.Settings.Smaller.EndsWith("em"))
                    {
                        // Strips the unit, so a Smaller setting of 0.8em stores 0.8 as the em
                        // value.
                        string n_s = rc.Settings.Smaller.Substring(0, rc.Settings.Smaller.Length - "em".Length);
                        set(EPropertyType.length_em, n_s);
                    }
                    else
                    {
                        Logger.getLogger().warning("Settings.Smaller should end with 'em'");
                        setPts("12pt");
                    }
                }
                return;
            }
            // larger mirrors smaller, using the Larger setting and the same em rules.
            if ("larger".Equals(s))
            {
                if (rc == null)
                {
                    set(EPropertyType.length_em, "1.2em");
                }
                else
                {
                    if (rc.Settings.Larger != null && rc.Settings.Larger.EndsWith("em"))
                    {
                        string l_s = rc.Settings.Larger.Substring(0, rc.Settings.Larger.Length - "em".Length);
                        set(EPropertyType.length_em, l_s);
                    }
                    else
                    {
                        Logger.getLogger().warning("Settings.Larger should end with 'em'");
                        setPts("12pt");
                    }
                }
                return;
            }
            // The parsers are tried in this order, and the first one that accepts the value wins.
            // Expressions come first, so 2em+1pt is caught as an expression (the plus sign sits at
            // index 3) before the pt suffix could claim it as a length.
            if (!LengthPercentage.setIfExpression(this, s) && !LengthPercentage.setIfPercentage(this, s)
            && !LengthPercentage.setIfPointsOrEmsOrPc(this, s)
            && !LengthPercentage.setIfLength(this, s)
            && !LengthPercentage.setIfZero(this, s)
            && !LengthPercentage.setIfInherit(this, s))
            {
                // When nothing matches, only a warning is logged, and no typed value is set here.
                Logger.getLogger().warning("Cannot set property '" + getName() + "' to value '" + s + "'");
            }
        }
    }
}
