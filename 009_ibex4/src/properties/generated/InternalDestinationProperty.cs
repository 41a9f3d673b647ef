/*
 * Declares the string property "internal-destination" under Ids.INTERNAL_DESTINATION. Like the
 * external-destination property, it also implements NotParseable, and it defines no default.
 */
using ibex4.interfaces;
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class InternalDestinationProperty : StringProperty, NotParseable
{


    public static string getPropertyName()
    {
        return "internal-destination";
    }

    public override int getId()
    {
        return Ids.INTERNAL_DESTINATION;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public InternalDestinationProperty(FRenderingContext rc) : base(rc)
    {
    }



}
