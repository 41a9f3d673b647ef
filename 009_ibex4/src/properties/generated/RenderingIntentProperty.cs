/*
 * Defines rendering-intent as a string property whose initial value is "auto".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// rendering-intent
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class RenderingIntentProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "rendering-intent";
    }

    public override int getId()
    {
        return Ids.RENDERING_INTENT;
    }

    /// <summary>
    /// initialise stores the default on this instance through the rendering context, while
    /// getDefault returns the same "auto" statically.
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

    public RenderingIntentProperty(FRenderingContext rc) : base(rc)
    {
    }
}
