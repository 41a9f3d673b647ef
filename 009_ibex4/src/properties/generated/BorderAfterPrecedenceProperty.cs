/*
 * Declares the string property "border-after-precedence" under Ids.BORDER_AFTER_PRECEDENCE. It
 * overrides no initialise and has no getDefault, so any starting value comes from StringProperty.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class BorderAfterPrecedenceProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "border-after-precedence";
    }

    public override int getId()
    {
        return Ids.BORDER_AFTER_PRECEDENCE;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public BorderAfterPrecedenceProperty(FRenderingContext rc) : base(rc)
    {
    }



}
