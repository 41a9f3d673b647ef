/*
 * Defines reference-orientation on NumberProp, initialised to "0" given as text.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// reference-orientation
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class ReferenceOrientationProperty : bases.NumberProp
{
    public static string getPropertyName()
    {
        return "reference-orientation";
    }

    public override int getId()
    {
        return Ids.REFERENCE_ORIENTATION;
    }

    /// <summary>
    /// Sets "0" through setSpecified. getDefault returns the same literal separately, so the two
    /// must be changed together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "0");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "0";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public ReferenceOrientationProperty(FRenderingContext rc) : base(rc)
    {
    }
}
