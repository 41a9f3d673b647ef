/*
 * Defines print-scaling as a string property whose initial value is "appdefault".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// print-scaling
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class PrintScalingProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "print-scaling";
    }

    public override int getId()
    {
        return Ids.PRINT_SCALING;
    }

    /// <summary>
    /// The default is written through setSpecified with the rendering context. getDefault returns
    /// the same literal without needing an instance, so both must change together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "appdefault");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "appdefault";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public PrintScalingProperty(FRenderingContext rc) : base(rc)
    {
    }
}
