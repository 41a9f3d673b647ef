/*
 * Binds flow-map-reference to a string property with id Ids.FLOW_MAP_REFERENCE. There is no
 * initialise override, so no default is set here.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// flow-map-reference
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class FlowMapReferenceProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "flow-map-reference";
    }

    public override int getId()
    {
        return Ids.FLOW_MAP_REFERENCE;
    }

    /// <summary>
    /// Returns the text from getPropertyName.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public FlowMapReferenceProperty(FRenderingContext rc) : base(rc)
    {
    }
}
