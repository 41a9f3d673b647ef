/*
 * Declares the string property "flow-name" under Ids.FLOW_NAME. It has no initialise or
 * getDefault, so any starting value is left to StringProperty.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class FlowNameProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "flow-name";
    }

    public override int getId()
    {
        return Ids.FLOW_NAME;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public FlowNameProperty(FRenderingContext rc) : base(rc)
    {
    }



}
