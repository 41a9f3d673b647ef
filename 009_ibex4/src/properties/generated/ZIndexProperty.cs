/*
 * Describes the z-index property: its id from Ids, its name, and the starting value "auto", held
 * as a string.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// z-index
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class ZIndexProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "z-index";
    }

    public override int getId()
    {
        return Ids.Z_INDEX;
    }

    public override void initialise(FRenderingContext rc)
    {
        // Must match the literal in getDefault.
        setSpecified(rc, "auto");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "auto";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public ZIndexProperty(FRenderingContext rc) : base(rc)
    {
    }
}
