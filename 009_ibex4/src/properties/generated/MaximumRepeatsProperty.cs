/*
 * Declares "maximum-repeats" under Ids.MAXIMUM_REPEATS on HandCodedMaximumRepeatsProperty,
 * defaulting to the keyword text "no-limit". Value logic comes from that base.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class MaximumRepeatsProperty : ibex4.properties.bases.HandCodedMaximumRepeatsProperty
{


    public static string getPropertyName()
    {
        return "maximum-repeats";
    }

    public override int getId()
    {
        return Ids.MAXIMUM_REPEATS;
    }

    /// <summary>
    /// Passes "no-limit" as a string, not a number, matching getDefault. Any mapping to a count is
    /// left to the base.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "no-limit");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "no-limit";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public MaximumRepeatsProperty(FRenderingContext rc) : base(rc)
    {
    }



}
