/*
 * Defines page-mode as a string property with no initialise or getDefault of its own. Its starting
 * value is therefore whatever StringProperty provides, and only getId and getName are overridden.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// page-mode
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class PageModeProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "page-mode";
    }

    public override int getId()
    {
        return Ids.PAGE_MODE;
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public PageModeProperty(FRenderingContext rc) : base(rc)
    {
    }
}
