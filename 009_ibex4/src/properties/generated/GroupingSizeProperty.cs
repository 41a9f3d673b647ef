/*
 * Binds "grouping-size" to Ids.GROUPING_SIZE on a plain Property, not StringProperty. Both
 * initialise and getDefault use null as the default.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class GroupingSizeProperty : Property
{


    public static string getPropertyName()
    {
        return "grouping-size";
    }

    public override int getId()
    {
        return Ids.GROUPING_SIZE;
    }

    /// <summary>
    /// Hands null to setSpecified, matching the null from getDefault. Handling of null rests with
    /// Property.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, null);
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return null;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public GroupingSizeProperty(FRenderingContext rc) : base(rc)
    {
    }



}
