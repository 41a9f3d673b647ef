/*
 * Defines space-minimum on LengthPercentageInherit with an initial value of "0pt".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// space-minimum
/// Inherited?:   no
/// Percentages:  as the space property it belongs to
/// </summary>
internal class SpaceMinimumProperty : bases.LengthPercentageInherit
{
    public static string getPropertyName()
    {
        return "space-minimum";
    }

    public override int getId()
    {
        return Ids.SPACE_MINIMUM;
    }

    /// <summary>
    /// "0pt" appears both here and in getDefault, so an edit to the default must touch both.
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
    /// Only the rendering context reaches the base; no ePercentRefersTo value is given.
    /// </summary>
    public SpaceMinimumProperty(FRenderingContext rc) : base(rc)
    {
    }
}
