using ibex4.properties.bases;
using ibex4.renderer;

namespace ibex4.properties.generated;
/// <summary>
/// Derives from plain Property and declares no default. initialise comes unchanged from the base
/// class.
/// </summary>
internal class DestinationPlacementOffsetProperty : Property
{


    public static string getPropertyName()
    {
        return "destination-placement-offset";
    }

    public override int getId()
    {
        return (int) ePropIndex.DESTINATION_PLACEMENT_OFFSET_PROP_INDEX;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public DestinationPlacementOffsetProperty(FRenderingContext rc) : base(rc)
    {
    }



}
