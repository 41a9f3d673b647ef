/*
 * Binds flow-name-reference to a string property with id Ids.FLOW_NAME_REFERENCE. There is no
 * initialise override, so this class sets no default.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// flow-name-reference
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class FlowNameReferenceProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "flow-name-reference";
    }

    public override int getId()
    {
        return Ids.FLOW_NAME_REFERENCE;
    }

    /// <summary>
    /// Returns the text from getPropertyName.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public FlowNameReferenceProperty(FRenderingContext rc) : base(rc)
    {
    }
}
