/*
 * Defines overflow as a string property initialised to "auto" and registered under Ids.OVERFLOW.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// overflow
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class OverflowProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "overflow";
    }

    public override int getId()
    {
        return Ids.OVERFLOW;
    }

    /// <summary>
    /// Both initialise and the static getDefault yield "auto". getDefault needs no instance, while
    /// initialise writes the value into this object through the rendering context.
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

    public OverflowProperty(FRenderingContext rc) : base(rc)
    {
    }
}
