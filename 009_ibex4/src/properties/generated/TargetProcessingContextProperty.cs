/*
 * Binds "target-processing-context" to Ids.TARGET_PROCESSING_CONTEXT on a plain Property. It
 * defines no default, so any starting value is left to Property.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class TargetProcessingContextProperty : Property
{


    public static string getPropertyName()
    {
        return "target-processing-context";
    }

    public override int getId()
    {
        return Ids.TARGET_PROCESSING_CONTEXT;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public TargetProcessingContextProperty(FRenderingContext rc) : base(rc)
    {
    }



}
