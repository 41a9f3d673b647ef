/*
 * Creates FOListItem blocks and adds each one to the nearest FOListBlock ancestor. In strict mode,
 * closing a list item that lacks a label or a body throws.
 */
using ibex4.collections;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:list-item.
/// </summary>
internal class ListItemTag : AbstractBlockTag
{
    protected override BlockLevelNode makeBlock(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs)
    {
        return new FOListItem(rc);
    }

    public override void attachChildObjectToParent(XMLContext context, BlockLevelNode block)
    {
        ibex4.logical.ObjectWithAttributes? par = block.getParent();
        // Only the first FOListBlock ancestor receives the item; with none, the item is not added
        // to any list.
        while (par != null)
        {
            if (par is FOListBlock)
            {
                FOListBlock foListBlock = (FOListBlock) par;
                foListBlock.add((FOListItem)block);
                return;
            }
            par = par.getParent();
        }
    }

    protected override void preEnd(FRenderingContext rc, XMLContext context, BlockLevelNode block)
    {
        // Outside strict mode, missing parts are not checked here. In strict mode the first
        // missing part throws IbexException before base.preEnd runs.
        if (rc.Settings.Strict)
        {
            if(block is FOListItem)
            {
                FOListItem foli = (FOListItem) block;
                if (foli.getLabel() == null)
                {
                    throw new IbexException("list-item at " + foli.getXMLLocation() + " must have a list-item-label");
                }

                if (foli.getBody() == null)
                {
                    throw new IbexException("list-item at " + foli.getXMLLocation() + " must have a list-item-body");
                }
            }
        }
        base.preEnd(rc, context, block);
    }
}
