/*
 * Declares the string property "external-destination" under Ids.EXTERNAL_DESTINATION. It also
 * implements the NotParseable interface, which sets it apart from most string properties. It
 * defines no default.
 */
using ibex4.interfaces;
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class ExternalDestinationProperty : StringProperty, NotParseable
{


    public static string getPropertyName()
    {
        return "external-destination";
    }

    public override int getId()
    {
        return Ids.EXTERNAL_DESTINATION;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public ExternalDestinationProperty(FRenderingContext rc) : base(rc)
    {
    }



}
