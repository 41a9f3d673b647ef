/*
 * Defines span as a string property whose initial value is "none".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// span
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class SpanProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "span";
    }

    public override int getId()
    {
        return Ids.SPAN;
    }

    /// <summary>
    /// Writes "none" through setSpecified. getDefault returns the same literal without needing an
    /// instance, and the two must stay equal.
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

    public SpanProperty(FRenderingContext rc) : base(rc)
    {
    }
}
