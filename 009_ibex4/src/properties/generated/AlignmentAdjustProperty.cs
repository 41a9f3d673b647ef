/*
 * Describes the alignment-adjust property on top of AbstractAlignmentAdjustProperty. It supplies
 * the property's name, its Ids.ALIGNMENT_ADJUST number and its starting value "auto".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// alignment-adjust
/// Inherited?:   no
/// Percentages:  see prose
/// </summary>
internal class AlignmentAdjustProperty : bases.AbstractAlignmentAdjustProperty
{
    public static string getPropertyName()
    {
        return "alignment-adjust";
    }

    public override int getId()
    {
        return Ids.ALIGNMENT_ADJUST;
    }

    /// <summary>
    /// Seeds the value with "auto" through setSpecified. This is the same literal getDefault
    /// returns, so change both together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "auto");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "auto";
    }

    /// <summary>
    /// Returns the static name, so an instance and a static lookup give the same string.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public AlignmentAdjustProperty(FRenderingContext rc) : base(rc)
    {
    }
}
