/*
 * Binds the single-border expander to the left side: width id 52, style id 51 and colour id 50, at
 * the border-left level.
 */
using ibex4.constants;

namespace ibex4.properties.shorthand;

internal class BorderLeftProperty : AnyBorderShorthandPropertyExpander
{
    public BorderLeftProperty() : base(52, 51, 50, PrecisionLevels.BORDER_LEFT)
    {
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public static new string getPropertyName()
    {
        return "border-left";
    }
}
