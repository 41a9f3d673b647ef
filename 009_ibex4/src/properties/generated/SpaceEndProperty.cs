/*
 * Defines space-end on LengthSpaceInherit with "0pt" as its initial value.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// space-end
/// Inherited?:   no
/// Percentages:  refer to inline-progression-dimension of closest ancestor block-area
/// </summary>
internal class SpaceEndProperty : bases.LengthSpaceInherit
{
    public static string getPropertyName()
    {
        return "space-end";
    }

    public override int getId()
    {
        return Ids.SPACE_END;
    }

    /// <summary>
    /// initialise and getDefault carry the same "0pt" independently, so they change together.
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
    /// Passes ePercentRefersTo.width to the base, whereas space-before and space-after pass height.
    /// </summary>
    public SpaceEndProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.width)
    {
    }
}
