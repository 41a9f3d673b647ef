/*
 * Describes the text-indent property on a length-or-percentage base: its id, its name, the
 * starting value "0pt", and the width reference that percentages are resolved against.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// text-indent
/// Inherited?:   yes
/// Percentages:  refer to width of containing block
/// </summary>
internal class TextIndentProperty : bases.LengthPercentageInherit
{
    public static string getPropertyName()
    {
        return "text-indent";
    }

    public override int getId()
    {
        return Ids.TEXT_INDENT;
    }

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
    /// Passes width to the base as what a percentage refers to, so a value such as "10%" is taken
    /// relative to a width rather than a height.
    /// </summary>
    public TextIndentProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.width)
    {
    }
}
