/*
 * Describes dominant-baseline as a string property with id Ids.DOMINANT_BASELINE, initialised to
 * "auto". initialise writes the value through setSpecified, and getDefault gives the same text
 * statically.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// dominant-baseline
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class DominantBaselineProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "dominant-baseline";
    }

    public override int getId()
    {
        return Ids.DOMINANT_BASELINE;
    }

    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "auto");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "auto";
    }

    /// <summary>
    /// getName and getPropertyName return one shared string.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public DominantBaselineProperty(FRenderingContext rc) : base(rc)
    {
    }
}
