/*
 * Describes display-align, listed as inherited in its summary, as a string property whose initial
 * specified value is "auto". The class adds no inheritance logic of its own; it only supplies the
 * name, id and default.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// display-align
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class DisplayAlignProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "display-align";
    }

    public override int getId()
    {
        return Ids.DISPLAY_ALIGN;
    }

    /// <summary>
    /// Must stay in step with getDefault, which repeats "auto".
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

    public DisplayAlignProperty(FRenderingContext rc) : base(rc)
    {
    }
}
