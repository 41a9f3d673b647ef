/*
 * Declares the string property "grouping-separator", id Ids.GROUPING_SEPARATOR. Its default is
 * null, not a string, and getDefault also returns null.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class GroupingSeparatorProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "grouping-separator";
    }

    public override int getId()
    {
        return Ids.GROUPING_SEPARATOR;
    }

    public override void initialise(FRenderingContext rc)
    {
        // Passes null as the specified value. Whatever the base does with null applies from the
        // start, and getDefault reports null too.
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


    public GroupingSeparatorProperty(FRenderingContext rc) : base(rc)
    {
    }



}
