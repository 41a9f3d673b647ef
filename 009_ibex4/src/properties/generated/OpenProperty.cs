/*
 * Defines the open property as a string property whose initial value is the text "false", not a
 * boolean.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// open
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class OpenProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "open";
    }

    public override int getId()
    {
        return Ids.OPEN;
    }

    /// <summary>
    /// Stores the default through setSpecified. getDefault returns the same "false" as a separate
    /// literal, so both must change together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "false");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "false";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public OpenProperty(FRenderingContext rc) : base(rc)
    {
    }
}
