/*
 * Defines relative-align as a string property initialised to "before".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// relative-align
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class RelativeAlignProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "relative-align";
    }

    public override int getId()
    {
        return Ids.RELATIVE_ALIGN;
    }

    /// <summary>
    /// Writes "before" through setSpecified. getDefault holds its own copy of the literal for
    /// callers without an instance, so keep both equal.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "before");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "before";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public RelativeAlignProperty(FRenderingContext rc) : base(rc)
    {
    }
}
