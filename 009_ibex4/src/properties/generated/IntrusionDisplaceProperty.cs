/*
 * Describes intrusion-displace, listed as inherited, as a string property with id
 * Ids.INTRUSION_DISPLACE that starts at "auto".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// intrusion-displace
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class IntrusionDisplaceProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "intrusion-displace";
    }

    public override int getId()
    {
        return Ids.INTRUSION_DISPLACE;
    }

    /// <summary>
    /// Sets "auto" through setSpecified. getDefault returns a separate copy of the same literal.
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

    public IntrusionDisplaceProperty(FRenderingContext rc) : base(rc)
    {
    }
}
