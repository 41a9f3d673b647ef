/*
 * Defines start-indent on LengthPercentageInherit with an initial value of "0pt".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// start-indent
/// Inherited?:   yes
/// Percentages:  refer to inline-progression-dimension of containing reference-area
/// </summary>
internal class StartIndentProperty : bases.LengthPercentageInherit
{
    public static string getPropertyName()
    {
        return "start-indent";
    }

    public override int getId()
    {
        return Ids.START_INDENT;
    }

    /// <summary>
    /// This "0pt" repeats the literal in getDefault, so the two change together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "0pt");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "0pt";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    /// <summary>
    /// Hands ePercentRefersTo.width to the base constructor, the same value passed by space-start
    /// and space-end.
    /// </summary>
    public StartIndentProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.width)
    {
    }
}
