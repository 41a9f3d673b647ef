/*
 * Describes line-height-shift-adjustment, listed as inherited, as a string property with id
 * Ids.LINE_HEIGHT_SHIFT_ADJUSTMENT, initialised to "consider-shifts".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// line-height-shift-adjustment
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class LineHeightShiftAdjustmentProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "line-height-shift-adjustment";
    }

    public override int getId()
    {
        return Ids.LINE_HEIGHT_SHIFT_ADJUSTMENT;
    }

    /// <summary>
    /// The hyphenated keyword is stored as given. getDefault returns a separate copy of it, so edit
    /// both together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "consider-shifts");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "consider-shifts";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public LineHeightShiftAdjustmentProperty(FRenderingContext rc) : base(rc)
    {
    }
}
