/*
 * Creates the FOFootnoteBody and attaches it to the nearest FOFootnote ancestor, walking up the
 * parent chain past any objects in between.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:footnote-body.
/// </summary>
internal class FootnoteBodyTag : AbstractBlockTag
{
    protected override BlockLevelNode makeBlock(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs)
    {
        return new FOFootnoteBody(rc);
    }

    public override void attachChildObjectToParent(XMLContext context, BlockLevelNode block)
    {
        ibex4.logical.ObjectWithAttributes? foot = block.getParent();
        // Only the first FOFootnote found receives the body. If no ancestor is an FOFootnote, the
        // body stays unattached and its inherited attributes are not appended.
        while (foot != null)
        {
            if (foot is FOFootnote)
            {
                ((FOFootnote)foot).setBody((FOFootnoteBody)block);
                if (block is FOFootnoteBody)
                {
                    block.appendInheritedAttributesUpToFlow();
                }

                return;
            }

            foot = foot.getParent();
        }
    }
}
