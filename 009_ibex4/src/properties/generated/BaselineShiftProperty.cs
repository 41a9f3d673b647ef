/*
 * Describes baseline-shift on AbstractBaselineShift, with id Ids.BASELINE_SHIFT and starting value
 * "baseline".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// baseline-shift
/// Inherited?:   no
/// Percentages:  refer to the "line-height" of the parent area
/// </summary>
internal class BaselineShiftProperty : bases.AbstractBaselineShift
{
    public static string getPropertyName()
    {
        return "baseline-shift";
    }

    public override int getId()
    {
        return Ids.BASELINE_SHIFT;
    }

    /// <summary>
    /// Seeds the keyword "baseline", which is the same text getDefault returns.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "baseline");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "baseline";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    /// <summary>
    /// Hands the base the line_height tag, which matches the summary's note that percentages refer
    /// to the line-height of the parent area.
    /// </summary>
    public BaselineShiftProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.line_height)
    {
    }
}
