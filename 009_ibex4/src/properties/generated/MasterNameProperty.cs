/*
 * Declares the string property "master-name" under Ids.MASTER_NAME. It has no default or
 * initialise override.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class MasterNameProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "master-name";
    }

    public override int getId()
    {
        return Ids.MASTER_NAME;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public MasterNameProperty(FRenderingContext rc) : base(rc)
    {
    }



}
