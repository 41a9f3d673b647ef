/*
 * Describes glyph-orientation-horizontal as a string property initialised to "0deg". The angle is
 * held as text in a StringProperty, not as a number.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// glyph-orientation-horizontal
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class GlyphOrientationHorizontalProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "glyph-orientation-horizontal";
    }

    public override int getId()
    {
        return Ids.GLYPH_ORIENTATION_HORIZONTAL;
    }

    /// <summary>
    /// Writes "0deg" as the specified value. getDefault repeats it, and the two must match.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "0deg");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "0deg";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public GlyphOrientationHorizontalProperty(FRenderingContext rc) : base(rc)
    {
    }
}
