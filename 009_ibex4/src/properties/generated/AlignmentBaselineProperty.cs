/*
 * Describes alignment-baseline as a plain string property with id Ids.ALIGNMENT_BASELINE and
 * starting value "auto".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// alignment-baseline
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class AlignmentBaselineProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "alignment-baseline";
    }

    public override int getId()
    {
        return Ids.ALIGNMENT_BASELINE;
    }

    /// <summary>
    /// Seeds the value with "auto". Keep it equal to the string getDefault returns so a fresh
    /// property matches the reported default.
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

    public AlignmentBaselineProperty(FRenderingContext rc) : base(rc)
    {
    }
}
