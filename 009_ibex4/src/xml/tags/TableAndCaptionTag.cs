/*
 * Picks the table-and-caption class from caption-side, read straight from the raw attributes
 * before any properties are set.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tableandcaption;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:table-and-caption.
/// </summary>
internal class TableAndCaptionTag : AbstractBlockTag
{
    protected override BlockLevelNode makeBlock(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs)
    {
        string captionSide = "before";
        if (attrs != null && attrs.ContainsKey("caption-side"))
        {
            captionSide = attrs.get("caption-side");
        }
        // "start", "end" and "after" each get their own class. "before", a missing attribute or
        // any other value, such as "left", falls back to the Before class.
        if ("start".Equals(captionSide))
        {
            return new FOTableAndCaption_Start(rc);
        }
        else if ("end".Equals(captionSide))
        {
            return new FOTableAndCaption_End(rc);
        }
        else if ("after".Equals(captionSide))
        {
            return new FOTableAndCaption_After(rc);
        }
        return new FOTableAndCaption_Before(rc);
    }
}
