/*
 * Describes block-progression-dimension on BlockProgressionBase, with id
 * Ids.BLOCK_PROGRESSION_DIMENSION. It starts at "auto" and gives the base ePercentRefersTo.height
 * as its percentage reference.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// block-progression-dimension
/// Inherited?:   no
/// Percentages:  see prose
/// </summary>
internal class BlockProgressionDimensionProperty : compound.BlockProgressionBase
{
    public static string getPropertyName()
    {
        return "block-progression-dimension";
    }

    public override int getId()
    {
        return Ids.BLOCK_PROGRESSION_DIMENSION;
    }

    /// <summary>
    /// Seeds "auto". It must agree with getDefault below.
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
    /// Passes the height tag, which is the one concrete percentage reference given here, although
    /// the summary only says "see prose".
    /// </summary>
    public BlockProgressionDimensionProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.height)
    {
    }
}
