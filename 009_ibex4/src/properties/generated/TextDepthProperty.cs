/*
 * Describes the text-depth property: its id, its name, and the keyword "use-font-metrics", which
 * initialise applies as the specified value and getDefault returns.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// text-depth
/// Inherited?:   no
/// Percentages:  refer to font's em-height
/// </summary>
internal class TextDepthProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "text-depth";
    }

    public override int getId()
    {
        return Ids.TEXT_DEPTH;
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

    public TextDepthProperty(FRenderingContext rc) : base(rc)
    {
    }
}
