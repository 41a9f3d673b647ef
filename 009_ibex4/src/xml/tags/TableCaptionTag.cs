/*
 * Creates an FOTableCaption and sets it as the caption of the nearest FOTableAndCaption ancestor.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tableandcaption;
using ibex4.formattingobjects.tables;
using ibex4.properties;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:table-caption.
/// </summary>
internal class TableCaptionTag : AbstractBlockTag
{
    protected override BlockLevelNode makeBlock(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs)
    {
        return new FOTableCaption(rc);
    }

    public override void attachChildObjectToParent(XMLContext context, BlockLevelNode block)
    {
        ibex4.logical.ObjectWithAttributes? fota = block.getParent();
        // Walks the parent chain up to the first FOTableAndCaption; without one, the caption is
        // not attached anywhere.
        while (fota != null)
        {
            if (fota is FOTableAndCaption)
            {
                ((FOTableAndCaption)fota).setCaption((FOTableCaption)block);
                return;
            }
            fota = fota.getParent();
        }
    }
}
