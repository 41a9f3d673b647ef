/*
 * Declares the string property "leader-alignment", id Ids.LEADER_ALIGNMENT, defaulting to "none".
 * The static getDefault and initialise share that literal.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class LeaderAlignmentProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "leader-alignment";
    }

    public override int getId()
    {
        return Ids.LEADER_ALIGNMENT;
    }

    /// <summary>
    /// Seeds "none", the same as getDefault, so edit both together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "none");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "none";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public LeaderAlignmentProperty(FRenderingContext rc) : base(rc)
    {
    }



}
