/*
 * Defines suppress-at-line-break as a string property initialised to "auto".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// suppress-at-line-break
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class SuppressAtLineBreakProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "suppress-at-line-break";
    }

    public override int getId()
    {
        return Ids.SUPPRESS_AT_LINE_BREAK;
    }

    /// <summary>
    /// Sets "auto" through setSpecified. getDefault holds its own copy of the literal, so the two
    /// must be edited together to stay in agreement.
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

    public SuppressAtLineBreakProperty(FRenderingContext rc) : base(rc)
    {
    }
}
