/*
 * Declares the string property "indicate-destination" under Ids.INDICATE_DESTINATION. It has no
 * initialise override or getDefault, so any starting value comes from StringProperty.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class IndicateDestinationProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "indicate-destination";
    }

    public override int getId()
    {
        return Ids.INDICATE_DESTINATION;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public IndicateDestinationProperty(FRenderingContext rc) : base(rc)
    {
    }



}
