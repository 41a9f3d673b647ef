using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects.inline;
using ibex4.intermediateformat;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:leader.
/// </summary>
internal class LeaderTag : Tag
{
    public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs, IFIterator? Itr = null)
    {
        FOLeader fo = new FOLeader(rc);
        fo.SetProperties_ZOrder_Parent(attrs, context, true);

        var pattern = fo.get(Ids.LEADER_PATTERN);
        var path = pattern.getString(fo);
        //"leaders drawn using rule style patterns - With a rule pattern the alphabetic and baseline properties are used to
        //position the leader vertically with respect to the inline progression dimension.
        if ("use-content".Equals(path))
        {
            ibex4.logging.Logger.getLogger().warning(
                "fo:leader at " + fo.getXMLLocation() + " pattern='use-content' is not supported, using 'dots'");
            pattern.setSpecified(rc, "dots");
        }
        // Appended after the pattern rewrite so the replaced value is seen.
        appendInlineToCurrentTextDestination(context, fo);
        context.push(fo);
    }
}
