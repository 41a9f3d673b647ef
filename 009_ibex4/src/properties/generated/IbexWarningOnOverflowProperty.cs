/*
 * Binds ibex-warning-on-overflow to a string property with id Ids.IBEX_WARNING_ON_OVERFLOW. No
 * initialise override appears, so any starting value comes from StringProperty.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// ibex-warning-on-overflow
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class IbexWarningOnOverflowProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "ibex-warning-on-overflow";
    }

    public override int getId()
    {
        return Ids.IBEX_WARNING_ON_OVERFLOW;
    }

    /// <summary>
    /// Returns the static name.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public IbexWarningOnOverflowProperty(FRenderingContext rc) : base(rc)
    {
    }
}
