/*
 * Defines scaling as a string property with an initial value of "uniform".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// scaling
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class ScalingProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "scaling";
    }

    public override int getId()
    {
        return Ids.SCALING;
    }

    /// <summary>
    /// Sets "uniform" through setSpecified. getDefault repeats it as a separate literal, so
    /// changing the default means editing both.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "uniform");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "uniform";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public ScalingProperty(FRenderingContext rc) : base(rc)
    {
    }
}
