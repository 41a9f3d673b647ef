/*
 * Declares the string property "marker-class-name", id Ids.MARKER_CLASS_NAME. Its default is null,
 * returned by getDefault and passed to setSpecified alike.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class MarkerClassNameProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "marker-class-name";
    }

    public override int getId()
    {
        return Ids.MARKER_CLASS_NAME;
    }

    /// <summary>
    /// Passes null as the starting value. How an unset class name is then read depends on the
    /// base's handling of null.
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


    public MarkerClassNameProperty(FRenderingContext rc) : base(rc)
    {
    }



}
