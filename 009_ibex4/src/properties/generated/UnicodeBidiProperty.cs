/*
 * Describes the unicode-bidi property: its id from Ids, its name, and the starting value "normal",
 * which initialise applies and getDefault returns.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// unicode-bidi
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class UnicodeBidiProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "unicode-bidi";
    }

    public override int getId()
    {
        return Ids.UNICODE_BIDI;
    }

    public override void initialise(FRenderingContext rc)
    {
        // Must match the literal in getDefault.
        setSpecified(rc, "normal");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "normal";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public UnicodeBidiProperty(FRenderingContext rc) : base(rc)
    {
    }
}
