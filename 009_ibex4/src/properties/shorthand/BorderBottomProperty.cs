/*
 * Binds the single-border expander to the bottom side: width id 49, style id 48 and colour id 47,
 * at the border-bottom precision level.
 */
using ibex4.constants;

namespace ibex4.properties.shorthand;

internal class BorderBottomProperty : AnyBorderShorthandPropertyExpander
{
    public BorderBottomProperty() : base(49, 48, 47, PrecisionLevels.BORDER_BOTTOM)
    {
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public static new string getPropertyName()
    {
        return "border-bottom";
    }
}
