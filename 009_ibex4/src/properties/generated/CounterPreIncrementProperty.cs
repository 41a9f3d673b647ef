/*
 * Binds counter-pre-increment to a NumberProp with id Ids.COUNTER_PRE_INCREMENT. The class sets no
 * default of its own and leaves initialisation to NumberProp.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// counter-pre-increment
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class CounterPreIncrementProperty : bases.NumberProp
{
    public static string getPropertyName()
    {
        return "counter-pre-increment";
    }

    /// <summary>
    /// The id comes from the shared Ids constants rather than being stored on each instance.
    /// </summary>
    public override int getId()
    {
        return Ids.COUNTER_PRE_INCREMENT;
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public CounterPreIncrementProperty(FRenderingContext rc) : base(rc)
    {
    }
}
