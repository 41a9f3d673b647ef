/*
 * Describes the wrap-option property: its id from Ids, its name, and the starting value "wrap",
 * which initialise applies and getDefault returns.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// wrap-option
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class WrapOptionProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "wrap-option";
    }

    public override int getId()
    {
        return Ids.WRAP_OPTION;
    }

    public override void initialise(FRenderingContext rc)
    {
        // Must match the literal in getDefault.
        setSpecified(rc, "wrap");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "wrap";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public WrapOptionProperty(FRenderingContext rc) : base(rc)
    {
    }
}
