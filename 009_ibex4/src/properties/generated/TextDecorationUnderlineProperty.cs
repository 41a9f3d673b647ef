/*
 * Describes the text-decoration-underline property: its id from Ids, its name, and the starting
 * value "none", set by initialise and returned by getDefault.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// text-decoration-underline
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class TextDecorationUnderlineProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "text-decoration-underline";
    }

    public override int getId()
    {
        return Ids.TEXT_DECORATION_UNDERLINE;
    }

    public override void initialise(FRenderingContext rc)
    {
        // Must stay equal to getDefault's string so both paths give the same starting value.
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

    public TextDecorationUnderlineProperty(FRenderingContext rc) : base(rc)
    {
    }
}
