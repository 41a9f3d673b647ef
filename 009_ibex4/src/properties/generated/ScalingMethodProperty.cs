/*
 * Defines scaling-method as a string property that starts at "auto".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// scaling-method
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class ScalingMethodProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "scaling-method";
    }

    public override int getId()
    {
        return Ids.SCALING_METHOD;
    }

    /// <summary>
    /// Uses the same "auto" literal as getDefault. Both must be changed together to keep the
    /// reported default and the initial value equal.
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

    public ScalingMethodProperty(FRenderingContext rc) : base(rc)
    {
    }
}
