using ibex4.constants;
using ibex4.fonts;
using ibex4.properties.compound;
using ibex4.properties.generated;
using ibex4.renderer;
using ibex4.logical;

namespace ibex4.properties.shorthand;

/// <summary>
/// `font` is an expanding shorthand for font-family/size/style/weight/variant/line-height; each part is
/// only set where it is not already set at a higher precision level.
/// </summary>
internal class FontProperty : ShortHandPropertyExpander
{
    public override string getName()
    {
        return getPropertyName();
    }

    public static new string getPropertyName()
    {
        return "font";
    }

    /// <summary>
    /// Each parsed part that is null is skipped by setAttributeIfNotAlreadySet, so an omitted part
    /// leaves any earlier value alone.
    /// </summary>
    public override void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string? font)
    {
        FontParser parser = rc.getFontParser();
        parser.parseFontAttribute(rc, font!);

        setAttributeIfNotAlreadySet(rc, container, 64, parser.getFamily(), PrecisionLevels.FONT);
        setAttributeIfNotAlreadySet(rc, container, 66, parser.getSize(), PrecisionLevels.FONT);
        setAttributeIfNotAlreadySet(rc, container, 70, parser.getStyle(), PrecisionLevels.FONT);
        setAttributeIfNotAlreadySet(rc, container, 72, parser.getWeight(), PrecisionLevels.FONT);
        setAttributeIfNotAlreadySet(rc, container, 71, parser.getVariant(), PrecisionLevels.FONT);

        String? lh = parser.getLineHeight();
        if (lh != null)
        {
            // Shorthands are read before the plain attributes, so this element has no line height
            // of its own yet and the value is set on it like the other parts.
            setAttributeIfNotAlreadySet(rc, container, 106, lh, PrecisionLevels.FONT);
        }
    }
}
