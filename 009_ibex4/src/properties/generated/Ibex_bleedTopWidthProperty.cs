/*
 * Describes ibex:bleed-top-width as a length or percentage property marked with
 * interfaces.NotParseable, starting at "0pt". getPropertyName returns the name with its "ibex:"
 * prefix.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// ibex:bleed-top-width
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class Ibex_bleedTopWidthProperty : bases.LengthPercentageInherit, interfaces.NotParseable
{
    public static string getPropertyName()
    {
        return "ibex:bleed-top-width";
    }

    public override int getId()
    {
        return Ids.IBEX_BLEED_TOP_WIDTH;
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
    /// Only the context reaches the base constructor, so no ePercentRefersTo value is supplied.
    /// </summary>
    public Ibex_bleedTopWidthProperty(FRenderingContext rc) : base(rc)
    {
    }
}
