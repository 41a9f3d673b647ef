/*
 * Defines space-precedence on PrecedenceBaseProperty with an initial value of "0", given as text.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// space-precedence
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class SpacePrecedenceProperty : bases.PrecedenceBaseProperty
{
    public static string getPropertyName()
    {
        return "space-precedence";
    }

    public override int getId()
    {
        return Ids.SPACE_PRECEDENCE;
    }

    /// <summary>
    /// Sets "0" through setSpecified. getDefault returns a separate copy of the same literal, so
    /// keep the two equal.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "0");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "0";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public SpacePrecedenceProperty(FRenderingContext rc) : base(rc)
    {
    }
}
