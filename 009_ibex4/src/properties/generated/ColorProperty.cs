using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// color
/// Inherited?:   yes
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

    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "black");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "black";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public ColorProperty(FRenderingContext rc) : base(rc)
    {
    }
}
