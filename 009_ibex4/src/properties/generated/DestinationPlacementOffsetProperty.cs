/*
 * Binds "destination-placement-offset" to Ids.DESTINATION_PLACEMENT_OFFSET on a plain Property. It
 * has no default and no parsing override, so all value handling is inherited.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class DestinationPlacementOffsetProperty : Property
{


    public static string getPropertyName()
    {
        return "destination-placement-offset";
    }

    public override int getId()
    {
        return Ids.DESTINATION_PLACEMENT_OFFSET;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public DestinationPlacementOffsetProperty(FRenderingContext rc) : base(rc)
    {
    }



}
