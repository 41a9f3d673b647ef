/*
 * Creates the FOListItemLabel for a list-item-label element and warns when the element lacks its
 * own end-indent. The label is then set on the nearest enclosing FOListItem.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.properties;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:list-item-label.  Also adds the label to the fo:list-item-.
/// </summary>
internal class ListItemLabelTag : AbstractBlockTag
{
    protected override void checkAttributesAndConfigure(BlockLevelNode block)
    {
        // This only warns; the label is kept and processing continues unchanged.
        if (!block.GetHasPropertyNotInherited(Ids.END_INDENT))
        {
            //$this is OK if list-block is wrapped around list items
            Logger.getLogger().warning("fo:list-item-label at " + block.getXMLLocation() +
                " has no end-indent attribute, will overlap fo:list-item-body, " +
                "usually end-indent='label-end()'");
        }
    }

    protected override BlockLevelNode makeBlock(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs)
    {
        return new FOListItemLabel(rc);
    }

    public override void attachChildObjectToParent(XMLContext context, BlockLevelNode block)
    {
        ibex4.logical.ObjectWithAttributes? fola = block.getParent();
        // Walks up to the first FOListItem and sets the label there; with no FOListItem ancestor,
        // nothing is attached.
        while (fola != null)
        {
            if (fola is FOListItem)
            {
                FOListItem li = (FOListItem) fola;
                li.setLabel((FOListItemLabel)block);
                return;
            }

            // Passing an FOListItemBody on the way triggers a warning, but the walk continues, so
            // a misplaced label still becomes the label of the enclosing list item.
            if (fola is FOListItemBody)
            {
                Logger.getLogger().warning(context.getXMLLocation() +
                    " found an fo:list-item-label contained in an fo:list-item-body, " +
                    "fo:list-item-label should be child of fo:list-item");
            }

            fola = fola.getParent();
        }
    }
}
