/*
 * Splits a background value on spaces and sorts each token into one property. A colour or rgb-icc
 * colour goes to id 27, a repeat keyword to 29, url(...) to 28, scroll or fixed to 26, and
 * anything else to id 235. Tests run in that order and a token goes to the first that matches.
 * Each property is set at the background precision level, and only where the container's existing
 * property allows it.
 */
using ibex4.constants;
using ibex4.regularex;
using ibex4.renderer;
using ibex4.logging;
using ibex4.logical;

namespace ibex4.properties.shorthand;

/// <summary>
/// background = [color | image | repeat | attachment | other]*
/// </summary>
internal class BackgroundProperty : ShortHandPropertyExpander
{
    public override string getName()
    {
        return getPropertyName();
    }

    public static new string getPropertyName()
    {
        return "background";
    }

    public override void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string? s)
    {
        RegexWrapperFactory factory = rc.getRegexWrapperFactory();
        // The color and repeat tests are anchored, so only a whole token counts and a url whose
        // name holds, for example, "red" or "repeat" reaches the image test.
        RegexWrapper colors = factory.make(@"^(?:black|silver|gray|white|maroon|red|purple|fuchsia|green|lime|navy|olive|blue|teal|aqua|lightgray|lightgrey|pink|orange|magenta|cyan|transparent|yellow|#[0-9a-fA-F]+|rgb\(.*\))$");
        // Unlike the colour test this one is unanchored, and spaces are not removed first, so a
        // token must hold the whole rgb-icc(...) call without spaces to match.
        RegexWrapper colorsICC = factory.make(@"rgb-icc\(.*\)");
        RegexWrapper repeats = factory.make("^(?:repeat-x|repeat-y|no-repeat|repeat)$");
        // Accepts url(...) with optional surrounding spaces and optional quotes, where the
        // back-reference makes the closing quote match the opening one, e.g. url('a.png').
        RegexWrapper image = factory.make("^url\\(\\s*(['|\"]?)(.*)\\1\\s*\\)$");
        RegexWrapper attachment = factory.make("scroll|fixed");

        foreach (string str in RegexWrapper.Split(s, " "))
        {
            if (colors.getIsMatch(str))
            {
                // What gets stored is the value the wrapper reports at (0, 0) for the match; a
                // null value sets nothing.
                string? res = colors.execute(str).value(0, 0);
                if (res != null)
                {
                    setAttributeIfNotAlreadySet(rc, container, 27, res, PrecisionLevels.BACKGROUND);
                }
            }
            else if (colorsICC.getIsMatch(str))
            {
                string? res = colorsICC.execute(str).value(0, 0);
                if (res != null)
                {
                    setAttributeIfNotAlreadySet(rc, container, 27, res, PrecisionLevels.BACKGROUND);
                }
            }
            else if (repeats.getIsMatch(str))
            {
                string? res = repeats.execute(str).value(0, 0);
                if (res != null)
                {
                    setAttributeIfNotAlreadySet(rc, container, 29, res, PrecisionLevels.BACKGROUND);
                }
            }
            else if (image.getIsMatch(str))
            {
                string? res = image.execute(str).value(0, 0);
                if (res != null)
                {
                    setAttributeIfNotAlreadySet(rc, container, 28, res, PrecisionLevels.BACKGROUND);
                }
            }
            else if (attachment.getIsMatch(str))
            {
                string? res = attachment.execute(str).value(0, 0);
                if (res != null)
                {
                    setAttributeIfNotAlreadySet(rc, container, 26, res, PrecisionLevels.BACKGROUND);
                }
            }
            else
            {
                // Unrecognised tokens, e.g. "top", go to id 235 unchanged.
                setAttributeIfNotAlreadySet(rc, container, 235, str, PrecisionLevels.BACKGROUND);
            }
        }
    }
}
