/*
 * Describes last-line-end-indent as a length or percentage property that starts at "0pt".
 * Percentages are taken against width via ePercentRefersTo.width. The summary ties that width to
 * the closest ancestor block-area's inline-progression-dimension.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// last-line-end-indent
/// Inherited?:   yes
/// Percentages:  refer to inline-progression-dimension of closest ancestor block-area
/// </summary>
internal class LastLineEndIndentProperty : bases.LengthPercentageInherit
{
    public static string getPropertyName()
    {
        return "last-line-end-indent";
    }

    public override int getId()
    {
        return Ids.LAST_LINE_END_INDENT;
    }

    /// <summary>
    /// Stores "0pt". getDefault must return the same literal.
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

    public LastLineEndIndentProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.width)
    {
    }
}
