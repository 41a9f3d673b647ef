/*
 * Describes clear as a string property with id Ids.CLEAR whose starting and default value is
 * "none" rather than "auto".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// clear
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class ClearProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "clear";
    }

    public override int getId()
    {
        return Ids.CLEAR;
    }

    /// <summary>
    /// Seeds "none". It must stay identical to the string getDefault returns so both report the
    /// same starting value.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "none");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "none";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public ClearProperty(FRenderingContext rc) : base(rc)
    {
    }
}
