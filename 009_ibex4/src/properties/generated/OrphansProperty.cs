/*
 * Defines orphans on top of IntegerInherit, with an initial value of "2" supplied as text.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// orphans
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class OrphansProperty : bases.IntegerInherit
{
    public static string getPropertyName()
    {
        return "orphans";
    }

    public override int getId()
    {
        return Ids.ORPHANS;
    }

    /// <summary>
    /// The "2" here and the "2" in getDefault are separate literals, so changing the default means
    /// editing both. getDefault is static and needs no instance.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "2");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "2";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public OrphansProperty(FRenderingContext rc) : base(rc)
    {
    }
}
