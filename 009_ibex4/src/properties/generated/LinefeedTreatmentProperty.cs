/*
 * Describes the linefeed-treatment property as a string property whose initial value is
 * "treat-as-space", giving callers its name and its numeric id from Ids.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// linefeed-treatment
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class LinefeedTreatmentProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "linefeed-treatment";
    }

    public override int getId()
    {
        return Ids.LINEFEED_TREATMENT;
    }

    /// <summary>
    /// Seeds the specified value with the same literal that getDefault returns. The two are
    /// separate copies, so changing the default means editing both.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "treat-as-space");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "treat-as-space";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public LinefeedTreatmentProperty(FRenderingContext rc) : base(rc)
    {
    }
}
