/*
 * Describes the white-space-collapse property: its id from Ids, its name, and the starting value
 * "true", which initialise applies and getDefault returns.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// white-space-collapse
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class WhiteSpaceCollapseProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "white-space-collapse";
    }

    public override int getId()
    {
        return Ids.WHITE_SPACE_COLLAPSE;
    }

    public override void initialise(FRenderingContext rc)
    {
        // The value is held as the string "true", not as a bool, and must match getDefault.
        setSpecified(rc, "true");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "true";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public WhiteSpaceCollapseProperty(FRenderingContext rc) : base(rc)
    {
    }
}
