/*
 * Binds the property name "active-state" to Ids.ACTIVE_STATE on a plain Property. getName forwards
 * to the static getPropertyName, so lookups by type and by instance give one string.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class ActiveStateProperty : Property
{


    public static string getPropertyName()
    {
        return "active-state";
    }

    public override int getId()
    {
        return Ids.ACTIVE_STATE;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public ActiveStateProperty(FRenderingContext rc) : base(rc)
    {
    }



}
