/*
 * Defines producer as a string property that implements interfaces.NotParseable and overrides
 * neither initialise nor getDefault.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// producer
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class ProducerProperty : StringProperty, interfaces.NotParseable
{
    public static string getPropertyName()
    {
        return "producer";
    }

    public override int getId()
    {
        return Ids.PRODUCER;
    }

    /// <summary>
    /// Forwards to the static getPropertyName, so the instance name is always "producer".
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public ProducerProperty(FRenderingContext rc) : base(rc)
    {
    }
}
