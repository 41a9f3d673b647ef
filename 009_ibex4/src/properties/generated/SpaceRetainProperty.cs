/*
 * Defines space-retain as a string property initialised to "discard".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// space-retain
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class SpaceRetainProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "space-retain";
    }

    public override int getId()
    {
        return Ids.SPACE_RETAIN;
    }

    /// <summary>
    /// Stores "discard" through setSpecified. getDefault repeats it independently, so both need the
    /// same edit.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "discard");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "discard";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public SpaceRetainProperty(FRenderingContext rc) : base(rc)
    {
    }
}
