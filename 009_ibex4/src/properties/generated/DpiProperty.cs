/*
 * Binds dpi to a NumberProp with id Ids.DPI. This class sets no default.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// dpi
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class DpiProperty : bases.NumberProp
{
    public static string getPropertyName()
    {
        return "dpi";
    }

    public override int getId()
    {
        return Ids.DPI;
    }

    /// <summary>
    /// Returns the same text as getPropertyName.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public DpiProperty(FRenderingContext rc) : base(rc)
    {
    }
}
