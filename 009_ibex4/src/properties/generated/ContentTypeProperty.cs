/*
 * Describes content-type as a string property with initial value "auto" that also implements
 * interfaces.NotParseable. getId and getName tie it to Ids.CONTENT_TYPE and the text
 * "content-type".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// content-type
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class ContentTypeProperty : StringProperty, interfaces.NotParseable
{
    public static string getPropertyName()
    {
        return "content-type";
    }

    public override int getId()
    {
        return Ids.CONTENT_TYPE;
    }

    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "auto");
    }

    /// <summary>
    /// Static, so the default can be read without an instance. It must match the value initialise
    /// stores.
    /// </summary>
    public static string getDefault(FRenderingContext rc)
    {
        return "auto";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public ContentTypeProperty(FRenderingContext rc) : base(rc)
    {
    }
}
