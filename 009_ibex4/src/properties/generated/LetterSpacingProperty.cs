/*
 * Describes letter-spacing on NormalLengthSpaceInherit with initial value "normal". The
 * constructor passes ePercentRefersTo.width to the base.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// letter-spacing
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class LetterSpacingProperty : bases.NormalLengthSpaceInherit
{
    public static string getPropertyName()
    {
        return "letter-spacing";
    }

    public override int getId()
    {
        return Ids.LETTER_SPACING;
    }

    /// <summary>
    /// Stores the keyword "normal", not a length. getDefault returns the same keyword.
    /// </summary>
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

    public LetterSpacingProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.width)
    {
    }
}
