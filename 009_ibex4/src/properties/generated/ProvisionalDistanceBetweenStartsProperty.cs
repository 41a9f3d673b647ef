/*
 * Defines provisional-distance-between-starts as a LengthPercentageInherit value with an initial
 * setting of "24pt".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// provisional-distance-between-starts
/// Inherited?:   yes
/// Percentages:  refer to inline-progression-dimension of closest ancestor block-area
/// </summary>
internal class ProvisionalDistanceBetweenStartsProperty : bases.LengthPercentageInherit
{
    public static string getPropertyName()
    {
        return "provisional-distance-between-starts";
    }

    public override int getId()
    {
        return Ids.PROVISIONAL_DISTANCE_BETWEEN_STARTS;
    }

    /// <summary>
    /// Seeds "24pt" through setSpecified. getDefault repeats the literal as its own copy, so keep
    /// the two in step when changing the default.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "24pt");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "24pt";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    /// <summary>
    /// Supplies ePercentRefersTo.width to the base constructor, the same value given by
    /// start-indent and provisional-label-separation.
    /// </summary>
    public ProvisionalDistanceBetweenStartsProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.width)
    {
    }
}
