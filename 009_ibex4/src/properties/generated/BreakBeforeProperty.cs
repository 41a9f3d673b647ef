/*
 * Describes break-before as a string property with id Ids.BREAK_BEFORE that starts and defaults to
 * "auto".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// break-before
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class BreakBeforeProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "break-before";
    }

    public override int getId()
    {
        return Ids.BREAK_BEFORE;
    }

    /// <summary>
    /// Seeds "auto" through setSpecified. The literal is repeated in getDefault, so edit both
    /// together.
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

    public BreakBeforeProperty(FRenderingContext rc) : base(rc)
    {
    }
}
