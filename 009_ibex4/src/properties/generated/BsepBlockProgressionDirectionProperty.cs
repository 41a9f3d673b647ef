/*
 * Describes bsep-block-progression-direction as a bases.Length property with id
 * Ids.BSEP_BLOCK_PROGRESSION_DIRECTION, starting at the length "0pt".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// bsep-block-progression-direction
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class BsepBlockProgressionDirectionProperty : bases.Length
{
    public static string getPropertyName()
    {
        return "bsep-block-progression-direction";
    }

    public override int getId()
    {
        return Ids.BSEP_BLOCK_PROGRESSION_DIRECTION;
    }

    /// <summary>
    /// Seeds "0pt", written with its unit, matching getDefault. A change to one literal needs the
    /// same change to the other.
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

    public BsepBlockProgressionDirectionProperty(FRenderingContext rc) : base(rc)
    {
    }
}
