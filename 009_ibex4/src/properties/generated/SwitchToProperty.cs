/*
 * Binds "switch-to" to Ids.SWITCH_TO on a plain Property. getName forwards to the static
 * getPropertyName, so both give one string.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class SwitchToProperty : Property
{


    public static string getPropertyName()
    {
        return "switch-to";
    }

    public override int getId()
    {
        return Ids.SWITCH_TO;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public SwitchToProperty(FRenderingContext rc) : base(rc)
    {
    }



}
