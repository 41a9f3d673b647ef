/*
 * Defines mime-type as a string property that also implements interfaces.NotParseable.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// mime-type
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class MimeTypeProperty : StringProperty, interfaces.NotParseable
{
    public static string getPropertyName()
    {
        return "mime-type";
    }

    public override int getId()
    {
        return Ids.MIME_TYPE;
    }

    /// <summary>
    /// No initialise or getDefault is declared in this class, so its initial state comes from
    /// StringProperty.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public MimeTypeProperty(FRenderingContext rc) : base(rc)
    {
    }
}
