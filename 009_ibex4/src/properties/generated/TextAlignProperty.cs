/*
 * Describes the text-align property: its id from Ids, its name, and the starting value "start",
 * which initialise applies and getDefault returns.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// text-align
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class TextAlignProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "text-align";
    }

    public override int getId()
    {
        return Ids.TEXT_ALIGN;
    }

    public override void initialise(FRenderingContext rc)
    {
        // Must match getDefault, which repeats the same literal.
        setSpecified(rc, "start");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "start";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public TextAlignProperty(FRenderingContext rc) : base(rc)
    {
    }
}
