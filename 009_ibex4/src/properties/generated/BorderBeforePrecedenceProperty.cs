/*
 * Declares the string property "border-before-precedence" under Ids.BORDER_BEFORE_PRECEDENCE.
 * There is no initialise override and no getDefault, so any starting value is left to
 * StringProperty.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class BorderBeforePrecedenceProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "border-before-precedence";
    }

    public override int getId()
    {
        return Ids.BORDER_BEFORE_PRECEDENCE;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public BorderBeforePrecedenceProperty(FRenderingContext rc) : base(rc)
    {
    }



}
