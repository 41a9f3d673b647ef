/*
 * Binds the single-border expander to the top side: width id 46, style id 45 and colour id 44, at
 * the border-top level.
 */
using ibex4.constants;

namespace ibex4.properties.shorthand;

internal class BorderTopProperty : AnyBorderShorthandPropertyExpander
{
    public BorderTopProperty() : base(46, 45, 44, PrecisionLevels.BORDER_TOP)
    {
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public static new string getPropertyName()
    {
        return "border-top";
    }
}
