/*
 * Describes inline-progression-direction as a bases.Length property with initial value "0pt". The
 * constructor passes only the context, so no percentage reference is given.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// inline-progression-direction
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class InlineProgressionDirectionProperty : bases.Length
{
    public static string getPropertyName()
    {
        return "inline-progression-direction";
    }

    public override int getId()
    {
        return Ids.INLINE_PROGRESSION_DIRECTION;
    }

    /// <summary>
    /// Stores "0pt". Keep this equal to the value getDefault returns.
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

    public InlineProgressionDirectionProperty(FRenderingContext rc) : base(rc)
    {
    }
}
