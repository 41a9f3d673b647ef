/*
 * Defines range-optimum on LengthPercentageAutoInherit, with "auto" as its initial value.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// range-optimum
/// Inherited?:   no
/// Percentages:  as the range property it belongs to
/// </summary>
internal class RangeOptimumProperty : bases.LengthPercentageAutoInherit
{
    public static string getPropertyName()
    {
        return "range-optimum";
    }

    public override int getId()
    {
        return Ids.RANGE_OPTIMUM;
    }

    /// <summary>
    /// Stores "auto" through setSpecified. This is the same text that getDefault returns
    /// statically, and the two copies must be kept equal.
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

    /// <summary>
    /// Only rc reaches the base constructor; no ePercentRefersTo value is given, the same as for
    /// range-minimum and range-maximum.
    /// </summary>
    public RangeOptimumProperty(FRenderingContext rc) : base(rc)
    {
    }
}
