/*
 * Describes the widows property on an integer base: its id, its name, and the starting value 2,
 * which initialise applies and getDefault returns.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// widows
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class WidowsProperty : bases.IntegerInherit
{
    public static string getPropertyName()
    {
        return "widows";
    }

    public override int getId()
    {
        return Ids.WIDOWS;
    }

    public override void initialise(FRenderingContext rc)
    {
        // The integer is given as the text "2", the same text getDefault returns.
        setSpecified(rc, "2");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "2";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public WidowsProperty(FRenderingContext rc) : base(rc)
    {
    }
}
