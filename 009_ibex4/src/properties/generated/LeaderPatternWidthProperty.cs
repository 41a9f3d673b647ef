/*
 * Binds "leader-pattern-width" to Ids.LEADER_PATTERN_WIDTH on a plain Property, defaulting to the
 * keyword text "use-font-metrics". Both initialise and getDefault use that literal.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class LeaderPatternWidthProperty : Property
{


    public static string getPropertyName()
    {
        return "leader-pattern-width";
    }

    public override int getId()
    {
        return Ids.LEADER_PATTERN_WIDTH;
    }

    /// <summary>
    /// Seeds "use-font-metrics" as an unparsed string, the same text getDefault returns. Keep the
    /// two identical.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "use-font-metrics");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "use-font-metrics";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public LeaderPatternWidthProperty(FRenderingContext rc) : base(rc)
    {
    }



}
