/*
 * Gives the four-part expander the top, right, bottom and left style ids used by the side
 * shorthands, then four further ids.
 */
using ibex4.constants;

namespace ibex4.properties.shorthand;

internal class BorderStyleProperty : FourPartPropertyExpander
{
    public BorderStyleProperty() : base(45, 54, 48, 51, 33, 42, 36, 39, PrecisionLevels.BORDER_STYLE)
    {
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public static new string getPropertyName()
    {
        return "border-style";
    }
}
