/*
 * Defines relative-position as a string property initialised to "static".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// relative-position
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class RelativePositionProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "relative-position";
    }

    public override int getId()
    {
        return Ids.RELATIVE_POSITION;
    }

    /// <summary>
    /// The "static" passed here repeats the literal in getDefault, so an edit to one must be
    /// matched in the other.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "static");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "static";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public RelativePositionProperty(FRenderingContext rc) : base(rc)
    {
    }
}
