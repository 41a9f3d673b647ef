/*
 * Describes the writing-mode property: its id from Ids, its name, and the starting value "lr-tb",
 * which initialise applies and getDefault returns.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// writing-mode
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class WritingModeProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "writing-mode";
    }

    public override int getId()
    {
        return Ids.WRITING_MODE;
    }

    public override void initialise(FRenderingContext rc)
    {
        // Must match the literal in getDefault.
        setSpecified(rc, "lr-tb");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "lr-tb";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public WritingModeProperty(FRenderingContext rc) : base(rc)
    {
    }
}
