/*
 * Defines space-before on LengthSpaceInherit, initialised to "0pt".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// space-before
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class SpaceBeforeProperty : bases.LengthSpaceInherit
{
    public static string getPropertyName()
    {
        return "space-before";
    }

    public override int getId()
    {
        return Ids.SPACE_BEFORE;
    }

    /// <summary>
    /// Seeds "0pt" through setSpecified. getDefault returns its own copy of the literal, so the two
    /// must be edited together.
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
    /// Gives the base ePercentRefersTo.height, the same value that space-after uses.
    /// </summary>
    public SpaceBeforeProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.height)
    {
    }
}
