/*
 * Declares "leader-length" under Ids.LEADER_LENGTH on HandCodedLeaderLengthProperty. It has no
 * initialise or getDefault here, so any default and all value logic come from that base.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class LeaderLengthProperty : ibex4.properties.bases.HandCodedLeaderLengthProperty
{


    public static string getPropertyName()
    {
        return "leader-length";
    }

    public override int getId()
    {
        return Ids.LEADER_LENGTH;
    }

    public override string getName()
    {
        return getPropertyName();
    }


    public LeaderLengthProperty(FRenderingContext rc) : base(rc)
    {
    }



}
