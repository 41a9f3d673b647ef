/*
 * Declares the string property "region-name" under Ids.REGION_NAME. It has no initialise override
 * and no getDefault.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class RegionNameProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "region-name";
    }

    public override int getId()
    {
        return Ids.REGION_NAME;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public RegionNameProperty(FRenderingContext rc) : base(rc)
    {
    }



}
