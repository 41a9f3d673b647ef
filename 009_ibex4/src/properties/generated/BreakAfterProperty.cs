/*
 * Describes break-after as a string property with id Ids.BREAK_AFTER whose starting and default
 * value is "auto".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// break-after
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class BreakAfterProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "break-after";
    }

    public override int getId()
    {
        return Ids.BREAK_AFTER;
    }

    /// <summary>
    /// Both initialise and getDefault hard-code "auto". They must stay equal so a fresh property
    /// matches the reported default.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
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

    public BreakAfterProperty(FRenderingContext rc) : base(rc)
    {
    }
}
