using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// color
/// Inherited?:   yes
/// Initial:      depends on user agent
/// Percentages:  N/A
/// </summary>
internal class ColorProperty : bases.ColorInherit
{
    public static string getPropertyName()
    {
        return "color";
    }

    public override int getId()
    {
        return Ids.COLOR;
    }

    // No initialise override: the initial color is the user agent's (ColorInherit).

    public override string getName()
    {
        return getPropertyName();
    }

    public ColorProperty(FRenderingContext rc) : base(rc)
    {
    }
}
