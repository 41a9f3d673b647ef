/*
 * Describes the text-altitude property: its id, its name, and the keyword "use-font-metrics",
 * which is both the value initialise applies and what getDefault returns.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// text-altitude
/// Inherited?:   no
/// Percentages:  refer to font's em-height
/// </summary>
internal class TextAltitudeProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "text-altitude";
    }

    public override int getId()
    {
        return Ids.TEXT_ALTITUDE;
    }

    public override void initialise(FRenderingContext rc)
    {
        // Keep in step with getDefault, which returns the same string.
        setSpecified(rc, "use-font-metrics");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "use-font-metrics";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public TextAltitudeProperty(FRenderingContext rc) : base(rc)
    {
    }
}
