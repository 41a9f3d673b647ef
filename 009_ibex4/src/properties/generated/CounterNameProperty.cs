/*
 * Binds counter-name to a string property with id Ids.COUNTER_NAME. With no initialise override
 * here, the starting value is left to StringProperty.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// counter-name
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class CounterNameProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "counter-name";
    }

    public override int getId()
    {
        return Ids.COUNTER_NAME;
    }

    /// <summary>
    /// Returns the same text as getPropertyName.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public CounterNameProperty(FRenderingContext rc) : base(rc)
    {
    }
}
