/*
 * Defines space-maximum on LengthPercentageInherit, initialised to "0pt".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// space-maximum
/// Inherited?:   no
/// Percentages:  as the space property it belongs to
/// </summary>
internal class SpaceMaximumProperty : bases.LengthPercentageInherit
{
    public static string getPropertyName()
    {
        return "space-maximum";
    }

    public override int getId()
    {
        return Ids.SPACE_MAXIMUM;
    }

    /// <summary>
    /// Sets "0pt" through setSpecified, matching the separate literal that getDefault returns.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "0pt");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "0pt";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    /// <summary>
    /// Calls base(rc) alone, so, unlike space-start, no ePercentRefersTo value is handed to the
    /// base.
    /// </summary>
    public SpaceMaximumProperty(FRenderingContext rc) : base(rc)
    {
    }
}
