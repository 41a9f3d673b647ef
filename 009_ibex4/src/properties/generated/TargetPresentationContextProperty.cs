/*
 * Binds "target-presentation-context" to Ids.TARGET_PRESENTATION_CONTEXT on a plain Property. It
 * defines no default, so any starting value is left to Property.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class TargetPresentationContextProperty : Property
{


    public static string getPropertyName()
    {
        return "target-presentation-context";
    }

    public override int getId()
    {
        return Ids.TARGET_PRESENTATION_CONTEXT;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public TargetPresentationContextProperty(FRenderingContext rc) : base(rc)
    {
    }



}
