using ibex4.properties.bases;
using ibex4.renderer;

namespace ibex4.properties.generated;
internal class MarkerClassNameProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "marker-class-name";
    }

    public override int getId()
    {
        return (int) ePropIndex.MARKER_CLASS_NAME_PROP_INDEX;
    }

    /// <summary>
    /// The default is null, not an empty string. getDefault returns null too and is declared
    /// string? to allow it.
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
