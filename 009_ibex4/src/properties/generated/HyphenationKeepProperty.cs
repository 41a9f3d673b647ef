/*
 * Describes hyphenation-keep, listed as inherited, as a string property with id
 * Ids.HYPHENATION_KEEP that starts at "auto".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// hyphenation-keep
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class HyphenationKeepProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "hyphenation-keep";
    }

    public override int getId()
    {
        return Ids.HYPHENATION_KEEP;
    }

    /// <summary>
    /// initialise and getDefault carry separate copies of "auto", so change both together.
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

    public HyphenationKeepProperty(FRenderingContext rc) : base(rc)
    {
    }
}
