/*
 * Binds flow-map-name to a string property with id Ids.FLOW_MAP_NAME. There is no initialise
 * override, so no default is set here.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// flow-map-name
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class FlowMapNameProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "flow-map-name";
    }

    public override int getId()
    {
        return Ids.FLOW_MAP_NAME;
    }

    /// <summary>
    /// Returns the text from getPropertyName.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public FlowMapNameProperty(FRenderingContext rc) : base(rc)
    {
    }
}
