/*
 * Expands a background-position value into two properties: id 30 gets the left-right position and
 * id 31 the top-bottom one, as the keyword cases show (left puts "0%" in id 30, top puts "0%" in
 * id 31). The value is tested against a chain of patterns in a fixed order and only the first
 * match is used, so reordering the branches changes results. Numeric forms pass their text
 * through, and a single value pairs with "50%" for id 31. Keyword pairs become percentages, while
 * a lone left, right or center passes through as a keyword. Every property uses the
 * background-position precision level.
 */
using ibex4.constants;
using ibex4.properties;
using ibex4.regularex;
using ibex4.renderer;
using ibex4.logging;
using ibex4.logical;

namespace ibex4.properties.shorthand;

/// <summary>
/// background-position = [&lt;length | percentage | &lt;keyword&gt;&gt;]{1,2}
/// </summary>
internal class BackgroundPositionProperty : ShortHandPropertyExpander
{
    public override string getName()
    {
        return getPropertyName();
    }

    public static new string getPropertyName()
    {
        return "background-position";
    }

    public override void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string? s)
    {
        RegexWrapperFactory fac = rc.getRegexWrapperFactory();
        // Numeric tests come first. This one accepts a value beginning with a number, e.g. "25%"
        // or "10", and the whole string goes to id 30.
        RegexWrapper percents = fac.make(@"^-?\d+(\.\d*)?|\.\d+%$");
        // The two-value tests below split on single spaces and take the first two tokens in order.
        RegexWrapper percents1 = fac.make(@"-?\d+(\.\d*)?|\.\d+%\s+-?\d+(\.\d*)?|\.\d+%");
        RegexWrapper lengths = fac.make(@"^-?\d+(\.\d*)?|\.\d+$|^-?\d+(\.\d*)?|\.\d+pt$|^-?\d+(\.\d*)?|\.\d+mm$|^-?\d+(\.\d*)?|\.\d+in$|^-?\d+(\.\d*)?|\.\d+cm$|^-?\d+(\.\d*)?|\.\d+px$|^-?\d+(\.\d*)?|\.\d+pc$");
        RegexWrapper lengths1 = fac.make(@"[0-9\.]+|[0-9\.]+pt|[0-9\.]+mm|[0-9\.]+cm|[0-9\.]+pc|[0-9\.]+px[0-9\.]+in\s+[0-9\.]+|[0-9\.]+pt|[0-9\.]+mm|[0-9\.]+cm|[0-9\.]+pc|[0-9\.]+px[0-9\.]+in");
        RegexWrapper lengths2 = fac.make(@"[0-9\.]+|[0-9\.]+pt|[0-9\.]+mm|[0-9\.]+cm|[0-9\.]+pc|[0-9\.]+px[0-9\.]+in\s+-?\d+(\.\d*)?|\.\d+%");
        RegexWrapper lengths3 = fac.make(@"-?\d+(\.\d*)?|\.\d+%\s+[0-9\.]+|[0-9\.]+pt|[0-9\.]+mm|[0-9\.]+cm|[0-9\.]+pc|[0-9\.]+px[0-9\.]+in");
        // Keyword tests: the anchored alternatives need the whole value to match, while the
        // unanchored ones in later patterns also match inside a longer value.
        RegexWrapper topleft = fac.make(@"^top\s+left$|^left\s+top$");
        RegexWrapper topright = fac.make(@"^top\s+right$|^right\s+top$");
        RegexWrapper left = fac.make(@"^left$");
        RegexWrapper right = fac.make(@"^right$");
        RegexWrapper center = fac.make(@"^center$");
        RegexWrapper top = fac.make(@"^top$|^top\s+center$|^center\s+top$");
        RegexWrapper topbottom = fac.make(@"^top\s+bottom$|^bottom\s+top$");
        RegexWrapper leftcenter = fac.make(@"^left$|left\s+center|center\s+left");
        RegexWrapper centercenter = fac.make(@"^center$|center\s+center");
        RegexWrapper rightcenter = fac.make(@"^right$|right\s+center|center\s+right");
        RegexWrapper bottomleft = fac.make(@"bottom\s+left|left\s+bottom");
        RegexWrapper bottom = fac.make(@"^bottom$|bottom\s+center|center\s+bottom");
        RegexWrapper bottomright = fac.make(@"bottom\s+right|right\s+bottom");

        // Example: "25%" gives id 30 "25%" and id 31 "50%".
        if (percents.getIsMatch(s))
        {
            setAttributeIfNotAlreadySet(rc, container, 30, s, PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, "50%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (percents1.getIsMatch(s))
        {
            // A single token sets id 31 to "50%", as for other single values.
            string[] pcs = RegexWrapper.Split(s, " ");
            setAttributeIfNotAlreadySet(rc, container, 30, pcs[0], PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, pcs.Length > 1 ? pcs[1] : "50%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (lengths.getIsMatch(s))
        {
            setAttributeIfNotAlreadySet(rc, container, 30, s, PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, "50%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (lengths1.getIsMatch(s))
        {
            string[] pcs = RegexWrapper.Split(s, " ");
            setAttributeIfNotAlreadySet(rc, container, 30, pcs[0], PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, pcs[1], PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (lengths2.getIsMatch(s))
        {
            string[] pcs = RegexWrapper.Split(s, " ");
            setAttributeIfNotAlreadySet(rc, container, 30, pcs[0], PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, pcs[1], PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (lengths3.getIsMatch(s))
        {
            string[] pcs = RegexWrapper.Split(s, " ");
            setAttributeIfNotAlreadySet(rc, container, 30, pcs[0], PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, pcs[1], PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (left.getIsMatch(s))
        {
            setAttributeIfNotAlreadySet(rc, container, 30, s, PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, "50%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (right.getIsMatch(s))
        {
            setAttributeIfNotAlreadySet(rc, container, 30, s, PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, "50%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (center.getIsMatch(s))
        {
            setAttributeIfNotAlreadySet(rc, container, 30, s, PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, "50%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (topleft.getIsMatch(s))
        {
            setAttributeIfNotAlreadySet(rc, container, 30, "0%", PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, "0%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (topright.getIsMatch(s))
        {
            setAttributeIfNotAlreadySet(rc, container, 30, "100%", PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, "0%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (top.getIsMatch(s))
        {
            setAttributeIfNotAlreadySet(rc, container, 30, "50%", PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, "0%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (topbottom.getIsMatch(s))
        {
            setAttributeIfNotAlreadySet(rc, container, 30, "100%", PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, "0%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (leftcenter.getIsMatch(s))
        {
            setAttributeIfNotAlreadySet(rc, container, 30, "0%", PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, "50%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (centercenter.getIsMatch(s))
        {
            setAttributeIfNotAlreadySet(rc, container, 30, "50%", PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, "50%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (rightcenter.getIsMatch(s))
        {
            setAttributeIfNotAlreadySet(rc, container, 30, "100%", PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, "50%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (bottomleft.getIsMatch(s))
        {
            setAttributeIfNotAlreadySet(rc, container, 30, "0%", PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, "100%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (bottom.getIsMatch(s))
        {
            setAttributeIfNotAlreadySet(rc, container, 30, "50%", PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, "100%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else if (bottomright.getIsMatch(s))
        {
            setAttributeIfNotAlreadySet(rc, container, 30, "100%", PrecisionLevels.BACKGROUND_POSITION);
            setAttributeIfNotAlreadySet(rc, container, 31, "100%", PrecisionLevels.BACKGROUND_POSITION);
        }
        else
        {
            // Nothing is set, so both ids keep any earlier values.
            Logger.getLogger().warning("No match for background position '" + s + "'");
        }
    }
}
