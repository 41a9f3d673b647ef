/*
 * Describes keep-together, listed as inherited, on the compound KeepInherit base with initial
 * value "auto". It shares that base with keep-with-next and keep-with-previous and differs from
 * them in name, id and summary.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// keep-together
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class KeepTogetherProperty : compound.KeepInherit
{
    public static string getPropertyName()
    {
        return "keep-together";
    }

    public override int getId()
    {
        return Ids.KEEP_TOGETHER;
    }

    /// <summary>
    /// Passes "auto" to setSpecified as one string. getDefault returns the same text.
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

    public KeepTogetherProperty(FRenderingContext rc) : base(rc)
    {
    }
}
