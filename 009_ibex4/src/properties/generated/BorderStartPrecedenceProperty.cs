/*
 * Declares the string property "border-start-precedence" under Ids.BORDER_START_PRECEDENCE.
 * Lacking initialise and getDefault, it takes any starting value from StringProperty.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class BorderStartPrecedenceProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "border-start-precedence";
    }

    public override int getId()
    {
        return Ids.BORDER_START_PRECEDENCE;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public BorderStartPrecedenceProperty(FRenderingContext rc) : base(rc)
    {
    }



}
