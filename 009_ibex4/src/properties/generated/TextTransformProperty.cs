/*
 * Describes the text-transform property: its id from Ids, its name, and the starting value "none",
 * which initialise applies and getDefault returns.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// text-transform
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class TextTransformProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "text-transform";
    }

    public override int getId()
    {
        return Ids.TEXT_TRANSFORM;
    }

    public override void initialise(FRenderingContext rc)
    {
        // Must match the literal in getDefault.
        setSpecified(rc, "none");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "none";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public TextTransformProperty(FRenderingContext rc) : base(rc)
    {
    }
}
