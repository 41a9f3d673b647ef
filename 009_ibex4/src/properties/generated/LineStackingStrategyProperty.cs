/*
 * Describes line-stacking-strategy, listed as inherited, as a string property with id
 * Ids.LINE_STACKING_STRATEGY, initialised to "max-height".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// line-stacking-strategy
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class LineStackingStrategyProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "line-stacking-strategy";
    }

    public override int getId()
    {
        return Ids.LINE_STACKING_STRATEGY;
    }

    /// <summary>
    /// Stores "max-height" as one string. getDefault returns the same literal, and the two must
    /// stay equal.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "max-height");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "max-height";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public LineStackingStrategyProperty(FRenderingContext rc) : base(rc)
    {
    }
}
