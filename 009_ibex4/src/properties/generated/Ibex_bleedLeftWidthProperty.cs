/*
 * Describes ibex:bleed-left-width as a length or percentage property marked with
 * interfaces.NotParseable, starting at "0pt". getPropertyName returns the name with its "ibex:"
 * prefix.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// ibex:bleed-left-width
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class Ibex_bleedLeftWidthProperty : bases.LengthPercentageInherit, interfaces.NotParseable
{
    public static string getPropertyName()
    {
        return "ibex:bleed-left-width";
    }

    public override int getId()
    {
        return Ids.IBEX_BLEED_LEFT_WIDTH;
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
    /// Only the context is passed to the base constructor. No ePercentRefersTo value is given,
    /// unlike the other LengthPercentageInherit subclasses in this folder.
    /// </summary>
    public Ibex_bleedLeftWidthProperty(FRenderingContext rc) : base(rc)
    {
    }
}
