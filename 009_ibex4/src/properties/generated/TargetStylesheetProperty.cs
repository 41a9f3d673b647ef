/*
 * Binds "target-stylesheet" to Ids.TARGET_STYLESHEET on a plain Property. getName forwards to the
 * static getPropertyName, keeping one literal.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class TargetStylesheetProperty : Property
{


    public static string getPropertyName()
    {
        return "target-stylesheet";
    }

    public override int getId()
    {
        return Ids.TARGET_STYLESHEET;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public TargetStylesheetProperty(FRenderingContext rc) : base(rc)
    {
    }



}
