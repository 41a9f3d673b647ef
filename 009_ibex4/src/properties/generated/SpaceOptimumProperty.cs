/*
 * Defines space-optimum on LengthPercentageInherit, starting at "0pt".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// space-optimum
/// Inherited?:   no
/// Percentages:  as the space property it belongs to
/// </summary>
internal class SpaceOptimumProperty : bases.LengthPercentageInherit
{
    public static string getPropertyName()
    {
        return "space-optimum";
    }

    public override int getId()
    {
        return Ids.SPACE_OPTIMUM;
    }

    /// <summary>
    /// Writes "0pt" through setSpecified. The static getDefault holds the same text for use without
    /// an instance.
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
    /// Passes no ePercentRefersTo value to the base, the same as space-minimum and space-maximum.
    /// </summary>
    public SpaceOptimumProperty(FRenderingContext rc) : base(rc)
    {
    }
}
