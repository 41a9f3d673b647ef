/*
 * Describes content-width as a length, percentage or auto property that starts at "auto".
 * Percentages are resolved against width, which the constructor passes to the base as
 * ePercentRefersTo.width.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// content-width
/// Inherited?:   no
/// Percentages:  intrinsic width
/// </summary>
internal class ContentWidthProperty : bases.LengthPercentageAutoInherit
{
    public static string getPropertyName()
    {
        return "content-width";
    }

    public override int getId()
    {
        return Ids.CONTENT_WIDTH;
    }

    /// <summary>
    /// Sets the specified value on the given context through setSpecified, using the same "auto"
    /// that getDefault returns.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "auto");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "auto";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public ContentWidthProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.width)
    {
    }
}
