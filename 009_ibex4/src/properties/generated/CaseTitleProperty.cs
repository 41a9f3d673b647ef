/*
 * Binds "case-title" to Ids.CASE_TITLE on a plain Property. The instance getName forwards to
 * static getPropertyName, keeping the name in one literal.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class CaseTitleProperty : Property
{


    public static string getPropertyName()
    {
        return "case-title";
    }

    public override int getId()
    {
        return Ids.CASE_TITLE;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public CaseTitleProperty(FRenderingContext rc) : base(rc)
    {
    }



}
