/*
 * Binds the single-border expander to the right side: width id 55, style id 54 and colour id 53,
 * at the border-right level.
 */
using ibex4.constants;

namespace ibex4.properties.shorthand;

internal class BorderRightProperty : AnyBorderShorthandPropertyExpander
{
    public BorderRightProperty() : base(55, 54, 53, PrecisionLevels.BORDER_RIGHT)
    {
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public static new string getPropertyName()
    {
        return "border-right";
    }
}
