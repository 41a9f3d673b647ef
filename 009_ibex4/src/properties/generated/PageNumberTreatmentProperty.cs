/*
 * Defines page-number-treatment as a string property that starts at "no-link".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// page-number-treatment
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class PageNumberTreatmentProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "page-number-treatment";
    }

    public override int getId()
    {
        return Ids.PAGE_NUMBER_TREATMENT;
    }

    /// <summary>
    /// initialise and getDefault each hold "no-link" as a separate literal. They must stay equal so
    /// that the value set on creation matches the value reported as the default.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "no-link");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "no-link";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public PageNumberTreatmentProperty(FRenderingContext rc) : base(rc)
    {
    }
}
