using ibex4.properties.bases;
using ibex4.renderer;

namespace ibex4.properties.generated;
/// <summary>
/// Has no default. initialise is inherited unchanged from StringProperty, as for the other border
/// precedences.
/// </summary>
internal class BorderStartPrecedenceProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "border-start-precedence";
    }

    public override int getId()
    {
        return (int) ePropIndex.BORDER_START_PRECEDENCE_PROP_INDEX;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public BorderStartPrecedenceProperty(FRenderingContext rc) : base(rc)
    {
    }



}
