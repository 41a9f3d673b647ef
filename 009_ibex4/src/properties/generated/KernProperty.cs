/*
 * Describes kern as a string property whose initial value is the text "true", not a boolean. Its
 * id is Ids.KERN.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// kern
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class KernProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "kern";
    }

    public override int getId()
    {
        return Ids.KERN;
    }

    /// <summary>
    /// Stores "true" via setSpecified. getDefault repeats the literal, so change both together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "true");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "true";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public KernProperty(FRenderingContext rc) : base(rc)
    {
    }
}
