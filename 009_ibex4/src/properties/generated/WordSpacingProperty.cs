/*
 * Describes the word-spacing property on a normal-or-length space base: its id, its name, the
 * starting value "normal", and width as the percentage reference.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// word-spacing
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class WordSpacingProperty : bases.NormalLengthSpaceInherit
{
    public static string getPropertyName()
    {
        return "word-spacing";
    }

    public override int getId()
    {
        return Ids.WORD_SPACING;
    }

    public override void initialise(FRenderingContext rc)
    {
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

    /// <summary>
    /// Passes width to the base as what a percentage value is taken against.
    /// </summary>
    public WordSpacingProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.width)
    {
    }
}
