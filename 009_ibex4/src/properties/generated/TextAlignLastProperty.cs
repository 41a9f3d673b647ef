/*
 * Describes the text-align-last property: its id from Ids, its name, and the starting value
 * "relative", which initialise applies through setSpecified and getDefault reports.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// text-align-last
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class TextAlignLastProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "text-align-last";
    }

    public override int getId()
    {
        return Ids.TEXT_ALIGN_LAST;
    }

    public override void initialise(FRenderingContext rc)
    {
        // Keep this string equal to the one getDefault returns, so a new property and a default
        // lookup agree.
        setSpecified(rc, "relative");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "relative";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public TextAlignLastProperty(FRenderingContext rc) : base(rc)
    {
    }
}
