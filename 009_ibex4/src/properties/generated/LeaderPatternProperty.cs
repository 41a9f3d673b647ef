/*
 * Declares the string property "leader-pattern", id Ids.LEADER_PATTERN, defaulting to "space".
 * getDefault is static and ignores its context argument.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class LeaderPatternProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "leader-pattern";
    }

    public override int getId()
    {
        return Ids.LEADER_PATTERN;
    }

    /// <summary>
    /// Passes "space", matching getDefault. Changing one alone makes the initial and reported
    /// defaults differ.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "space");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "space";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public LeaderPatternProperty(FRenderingContext rc) : base(rc)
    {
    }



}
