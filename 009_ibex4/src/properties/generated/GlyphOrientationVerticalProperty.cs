/*
 * Describes glyph-orientation-vertical as a string property initialised to "auto". Its horizontal
 * counterpart starts at "0deg" instead.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// glyph-orientation-vertical
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class GlyphOrientationVerticalProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "glyph-orientation-vertical";
    }

    public override int getId()
    {
        return Ids.GLYPH_ORIENTATION_VERTICAL;
    }

    /// <summary>
    /// Sets "auto" through setSpecified. getDefault returns the same literal, and the two must
    /// change together.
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

    public GlyphOrientationVerticalProperty(FRenderingContext rc) : base(rc)
    {
    }
}
