/*
 * Binds "show-destination" to Ids.SHOW_DESTINATION on a plain Property. It has no default or
 * initialise override of its own.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class ShowDestinationProperty : Property
{


    public static string getPropertyName()
    {
        return "show-destination";
    }

    public override int getId()
    {
        return Ids.SHOW_DESTINATION;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public ShowDestinationProperty(FRenderingContext rc) : base(rc)
    {
    }



}
