/*
 * Binds "case-name" to Ids.CASE_NAME on a plain Property. getName forwards to the static
 * getPropertyName, so both return one string.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class CaseNameProperty : Property
{


    public static string getPropertyName()
    {
        return "case-name";
    }

    public override int getId()
    {
        return Ids.CASE_NAME;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public CaseNameProperty(FRenderingContext rc) : base(rc)
    {
    }



}
