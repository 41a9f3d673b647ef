/*
 * Splits one border shorthand value into a width, a style and a colour, and sets each on the
 * container under the three ids a subclass supplies. The value first has the spaces inside an
 * rgb-icc(...) call removed and is lower-cased, then it is split on spaces. Each token fills the
 * first still-empty slot whose test it passes, checked in width, style, colour order. A style of
 * none or a transparent colour forces the width to "0", and parts not found are left unset.
 */
using ibex4.constants;
using ibex4.properties.bases;
using ibex4.regularex;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.logical;
using System.Text;

namespace ibex4.properties.shorthand;

/// <summary>
/// Parses a single border's shorthand (thickness / style / color). Concrete subclasses pin it to an
/// individual side's three ids.
/// </summary>
internal abstract class AnyBorderShorthandPropertyExpander : ShortHandPropertyExpander
{
    // ids of the properties this border shorthand will expand
    private readonly int _idOfWidthProperty;
    private readonly int _idOfStyleProperty;
    private readonly int _idOfColorProperty;
    /// <summary>
    /// Level given to every property set here, unless the base class's override is active.
    /// </summary>
    private readonly int _precisionLevel;

    public AnyBorderShorthandPropertyExpander(int idOfWidthProperty, int idOfStyleProperty, int idOfColorProperty, int precisionLevel)
    {
        _precisionLevel = precisionLevel;
        _idOfWidthProperty = idOfWidthProperty;
        _idOfStyleProperty = idOfStyleProperty;
        _idOfColorProperty = idOfColorProperty;
    }

    /// <summary>
    /// Example: "1pt rgb-icc(1, 2, 3)" becomes "1pt rgb-icc(1,2,3)", so the colour survives the
    /// split on spaces as one token. Only the first rgb-icc call, up to its first ')', is touched;
    /// text without one is returned unchanged.
    /// </summary>
    private string? removeSpacesInRGBICC(string? specified)
    {
        if (specified == null) return specified;
        int icc = specified.IndexOf("rgb-icc");
        if (icc < 0) return specified;
        int e = specified.IndexOf(')', icc);
        if (e < 0) return specified;

        int s2 = icc + StringHelper.length("rgb-icc");
        StringBuilder sb = new StringBuilder();
        sb.Append(specified.Substring(0, s2));
        for (int i = s2; i < e; ++i)
        {
            if (specified[i] != ' ')
            {
                sb.Append(specified[i]);
            }
        }
        sb.Append(specified.Substring(e));
        return sb.ToString();
    }

    public override void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string? specified)
    {
        // Must run before the split, or the colour would be broken across several tokens.
        specified = removeSpacesInRGBICC(specified);
        if (specified != null) specified = specified.ToLower();
        string[] strings = RegexWrapper.Split(specified!, " ");
        string? width = null;
        string? style = null;
        string? color = null;

        // Any token beginning with digits passes this test, e.g. "3" or "1.5pt", as do thin,
        // medium and thick.
        RegexWrapper widths = rc.getRegexWrapperFactory().make("^thin$|^medium$|^thick$|^-?\\d+(\\.\\d*)?|\\.\\d+$|^-?\\d+(\\.\\d*)?|\\.\\d+pt$|^-?\\d+(\\.\\d*)?|\\.\\d+mm$|^-?\\d+(\\.\\d*)?|\\.\\d+in$|^-?\\d+(\\.\\d*)?|\\.\\d+cm$|^-?\\d+(\\.\\d*)?|\\.\\d+px$|^-?\\d+(\\.\\d*)?|\\.\\d+pc$");
        RegexWrapper styles = rc.getRegexWrapperFactory().make("none|hidden|dotted|dashed|solid|double|groove|ridge|inset|outset");
        RegexWrapper colors = rc.getRegexWrapperFactory().make("black|silver|gray|white|maroon|red|purple|fuchsia|green|lime|navy|olive|blue|teal|aqua|lightgray|lightgrey|pink|orange|magenta|cyan|transparent|yellow");
        RegexWrapper hexcolors = rc.getRegexWrapperFactory().make("#[0-9a-fA-F]+");
        RegexWrapper rgbcolors = rc.getRegexWrapperFactory().make("rgb\\(.*\\)");
        RegexWrapper rgbICCcolors = rc.getRegexWrapperFactory().make(@"rgb-icc\(.*\)");

        // A later token of a kind already found is ignored; e.g. in "1pt 2pt solid" the width is
        // "1pt" and "2pt" is dropped.
        foreach (string str in strings)
        {
            if (width == null && widths.getIsMatch(str))
            {
                width = str;
            }
            else if (style == null && styles.getIsMatch(str))
            {
                style = str;
            }
            else if (color == null && colors.getIsMatch(str))
            {
                color = str;
            }
            else if (color == null && hexcolors.getIsMatch(str))
            {
                color = str;
            }
            else if (color == null && rgbcolors.getIsMatch(str))
            {
                color = str;
            }
            else if (color == null && rgbICCcolors.getIsMatch(str))
            {
                color = str;
            }
        }

        // Example: "none red" gives style "none", colour "red" and width "0", even when a width
        // token was also given.
        if ("none".Equals(style))
        {
            width = "0";
        }

        if (ColorInherit.TRANSPARENT.Equals(color))
        {
            width = "0";
        }

        // Null parts are skipped by the base method, so an unspecified part keeps whatever the
        // container already has.
        setAttributeIfNotAlreadySet(rc, container, _idOfWidthProperty, width, _precisionLevel);
        setAttributeIfNotAlreadySet(rc, container, _idOfStyleProperty, style, _precisionLevel);
        setAttributeIfNotAlreadySet(rc, container, _idOfColorProperty, color, _precisionLevel);
    }
}
