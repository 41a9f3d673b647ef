/*
 * Describes ibex:text-align-only, listed as inherited, as a string property initialised to
 * "relative". The "ibex:" prefix is part of the returned name.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// ibex:text-align-only
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class Ibex_textAlignOnlyProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "ibex:text-align-only";
    }

    public override int getId()
    {
        return Ids.IBEX_TEXT_ALIGN_ONLY;
    }

    /// <summary>
    /// Uses "relative" rather than "auto". getDefault holds the same literal, and the two must
    /// match.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "relative");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "relative";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public Ibex_textAlignOnlyProperty(FRenderingContext rc) : base(rc)
    {
    }
}
