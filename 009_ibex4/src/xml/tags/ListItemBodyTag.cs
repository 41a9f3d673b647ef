/*
 * Creates the FOListItemBody for a list-item-body element and warns when the element lacks its own
 * start-indent. The body is then handed to the nearest enclosing FOListItem.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:list-item-body.  Also adds the body to the fo:list-item-.
/// </summary>
internal class ListItemBodyTag : AbstractBlockTag
{
    protected override void checkAttributesAndConfigure(BlockLevelNode block)
    {
        // This only warns; the block is kept and processing continues unchanged.
        if (!block.GetHasPropertyNotInherited(Ids.START_INDENT))
        {
            //$this is OK if list-block is wrapped around list items
            Logger.getLogger().warning("fo:list-item-body at " + block.getXMLLocation() +
                " has no start-indent attribute, will overlap fo:list-item-label, " +
                "usually start-indent='body-start()'");
        }
    }

    protected override BlockLevelNode makeBlock(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs)
    {
        return new FOListItemBody(rc);
    }

    public override void attachChildObjectToParent(XMLContext context, BlockLevelNode block)
    {
        ibex4.logical.ObjectWithAttributes? fola = block.getParent();
        // The walk stops at the first FOListItem ancestor; if there is none, the body is attached
        // to nothing.
        while (fola != null)
        {
            if (fola is FOListItem)
            {
                FOListItem? li = (FOListItem) fola;
                // The label is expected to be set already, because labels come before bodies. A
                // body seen first is still attached after the warning.
                if (li.getLabel() == null)
                {
                    Logger.getLogger().warning(context.getXMLLocation() +
                        " an fo:list-block should contain an fo:list-item-label before the fo:list-item-body, this is a warning only," +
                        " output will still be correct");
                }
                li.setBody((FOListItemBody)block);
                return;
            }
            fola = fola.getParent();
        }
    }
}
