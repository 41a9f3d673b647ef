/*
 * Defines provisional-label-separation as a LengthPercentageInherit value initialised to "6pt".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// provisional-label-separation
/// Inherited?:   no
/// Percentages:  refer to inline-progression-dimension of closest ancestor block-area
/// </summary>
internal class ProvisionalLabelSeparationProperty : bases.LengthPercentageInherit
{
    public static string getPropertyName()
    {
        return "provisional-label-separation";
    }

    public override int getId()
    {
        return Ids.PROVISIONAL_LABEL_SEPARATION;
    }

    /// <summary>
    /// The initial "6pt" is written through setSpecified and also returned by getDefault as a
    /// separate literal, so both need editing together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "6pt");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "6pt";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    /// <summary>
    /// Passes ePercentRefersTo.width to the base, the same value used by
    /// provisional-distance-between-starts.
    /// </summary>
    public ProvisionalLabelSeparationProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.width)
    {
    }
}
