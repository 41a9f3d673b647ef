/*
 * Describes margin-right as a MarginWidthInherit value with an initial setting of "0pt".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// margin-right
/// Inherited?:   no
/// Percentages:  refer to width of containing block
/// </summary>
internal class MarginRightProperty : bases.MarginWidthInherit
{
    public static string getPropertyName()
    {
        return "margin-right";
    }

    public override int getId()
    {
        return Ids.MARGIN_RIGHT;
    }

    /// <summary>
    /// "0pt" is stored through setSpecified, and getDefault repeats it as its own literal, so the
    /// two must be changed together.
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
    /// Passes ePercentRefersTo.width to the base constructor, unlike the range and space-component
    /// properties, which call base(rc) alone.
    /// </summary>
    public MarginRightProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.width)
    {
    }
}
