/*
 * Declares the string property "master-reference" under Ids.MASTER_REFERENCE. It has no initialise
 * or getDefault, so any starting value is left to StringProperty.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class MasterReferenceProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "master-reference";
    }

    public override int getId()
    {
        return Ids.MASTER_REFERENCE;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public MasterReferenceProperty(FRenderingContext rc) : base(rc)
    {
    }



}
