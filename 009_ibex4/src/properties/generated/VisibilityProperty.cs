/*
 * Describes the visibility property: its id from Ids, its name, and the starting value "visible",
 * which initialise applies and getDefault returns.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// visibility
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class VisibilityProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "visibility";
    }

    public override int getId()
    {
        return Ids.VISIBILITY;
    }

    public override void initialise(FRenderingContext rc)
    {
        // Must match the literal in getDefault.
        setSpecified(rc, "visible");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "visible";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public VisibilityProperty(FRenderingContext rc) : base(rc)
    {
    }
}
