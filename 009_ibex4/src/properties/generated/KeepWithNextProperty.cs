/*
 * Describes keep-with-next on the compound KeepInherit base, with initial value "auto" and id
 * Ids.KEEP_WITH_NEXT.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// keep-with-next
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class KeepWithNextProperty : compound.KeepInherit
{
    public static string getPropertyName()
    {
        return "keep-with-next";
    }

    public override int getId()
    {
        return Ids.KEEP_WITH_NEXT;
    }

    /// <summary>
    /// Passes "auto" to setSpecified as one string. getDefault must return the same text.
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

    public KeepWithNextProperty(FRenderingContext rc) : base(rc)
    {
    }
}
