/*
 * Binds counter-post-increment to a NumberProp with id Ids.COUNTER_POST_INCREMENT. The class adds
 * no default of its own and relies on NumberProp for initialisation.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// counter-post-increment
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class CounterPostIncrementProperty : bases.NumberProp
{
    public static string getPropertyName()
    {
        return "counter-post-increment";
    }

    /// <summary>
    /// The id comes from the shared Ids constants rather than being stored on each instance.
    /// </summary>
    public override int getId()
    {
        return Ids.COUNTER_POST_INCREMENT;
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public CounterPostIncrementProperty(FRenderingContext rc) : base(rc)
    {
    }
}
