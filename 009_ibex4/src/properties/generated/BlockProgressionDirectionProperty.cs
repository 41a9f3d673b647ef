/*
 * Describes block-progression-direction as a bases.Length property with id
 * Ids.BLOCK_PROGRESSION_DIRECTION, starting at the length "0pt".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// block-progression-direction
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class BlockProgressionDirectionProperty : bases.Length
{
    public static string getPropertyName()
    {
        return "block-progression-direction";
    }

    public override int getId()
    {
        return Ids.BLOCK_PROGRESSION_DIRECTION;
    }

    /// <summary>
    /// Seeds "0pt", a length with a unit rather than a keyword. It is the same text getDefault
    /// returns, so keep the two in step.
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

    public BlockProgressionDirectionProperty(FRenderingContext rc) : base(rc)
    {
    }
}
