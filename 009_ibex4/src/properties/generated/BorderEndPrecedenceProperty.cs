/*
 * Declares the string property "border-end-precedence" under Ids.BORDER_END_PRECEDENCE. Without an
 * initialise override or getDefault, any starting value is left to StringProperty.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class BorderEndPrecedenceProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "border-end-precedence";
    }

    public override int getId()
    {
        return Ids.BORDER_END_PRECEDENCE;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public BorderEndPrecedenceProperty(FRenderingContext rc) : base(rc)
    {
    }



}
