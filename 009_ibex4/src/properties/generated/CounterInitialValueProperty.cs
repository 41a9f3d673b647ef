/*
 * Binds the counter-initial-value name and Ids.COUNTER_INITIAL_VALUE to a NumberProp. There is no
 * initialise override, so the starting number is whatever NumberProp sets.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// counter-initial-value
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class CounterInitialValueProperty : bases.NumberProp
{
    public static string getPropertyName()
    {
        return "counter-initial-value";
    }

    public override int getId()
    {
        return Ids.COUNTER_INITIAL_VALUE;
    }

    /// <summary>
    /// Returns the static name, so instance lookups and type lookups agree.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public CounterInitialValueProperty(FRenderingContext rc) : base(rc)
    {
    }
}
