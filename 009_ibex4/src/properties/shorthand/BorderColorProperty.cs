/*
 * Gives the four-part expander the top, right, bottom and left colour ids used by the side
 * shorthands, then four further ids.
 */
using ibex4.constants;

namespace ibex4.properties.shorthand;

internal class BorderColorProperty : FourPartPropertyExpander
{
    public override string getName()
    {
        return getPropertyName();
    }

    public static new string getPropertyName()
    {
        return "border-color";
    }

    public BorderColorProperty() : base(44, 53, 47, 50, 32, 41, 35, 38, PrecisionLevels.BORDER_COLOR)
    {
    }
}
