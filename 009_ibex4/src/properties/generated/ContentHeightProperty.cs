/*
 * Describes content-height as a length, percentage or auto property whose initial value is "auto".
 * The constructor tells the base that percentages are taken against height, which matches the
 * intrinsic-height rule in the summary.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// content-height
/// Inherited?:   no
/// Percentages:  intrinsic height
/// </summary>
internal class ContentHeightProperty : bases.LengthPercentageAutoInherit
{
    public static string getPropertyName()
    {
        return "content-height";
    }

    public override int getId()
    {
        return Ids.CONTENT_HEIGHT;
    }

    /// <summary>
    /// This literal must stay equal to the one getDefault returns, because the two are separate
    /// copies.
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

    public ContentHeightProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.height)
    {
    }
}
