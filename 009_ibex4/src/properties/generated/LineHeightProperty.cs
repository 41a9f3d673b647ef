/*
 * Describes line-height on HandCodedLineHeightProperty with initial value "normal". The
 * constructor passes ePercentRefersTo.font_size, so percentages are resolved against font size, as
 * the summary states for the element's own font-size.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// line-height
/// Inherited?:   yes
/// Percentages:  refer to the font-size of the element itself
/// </summary>
internal class LineHeightProperty : bases.HandCodedLineHeightProperty
{
    public static string getPropertyName()
    {
        return "line-height";
    }

    public override int getId()
    {
        return Ids.LINE_HEIGHT;
    }

    /// <summary>
    /// Sets "normal" through setSpecified. getDefault repeats it, and the two must match.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "normal");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "normal";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public LineHeightProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.font_size)
    {
    }
}
