/*
 * Describes the non-inherited clip property as a string property with id Ids.CLIP and the name
 * "clip". Its initial specified value is "auto": initialise applies it and getDefault reports it.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// clip
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class ClipProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "clip";
    }

    public override int getId()
    {
        return Ids.CLIP;
    }

    /// <summary>
    /// initialise and getDefault each hold their own copy of "auto". Change both together, or the
    /// stored default and the reported default will disagree.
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

    public ClipProperty(FRenderingContext rc) : base(rc)
    {
    }
}
