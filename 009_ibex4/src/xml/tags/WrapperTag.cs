/*
 * Handles fo:wrapper elements, which are kept on a separate wrapper stack rather than the main
 * object stack. At the end tag, a wrapper becomes a placeholder only when it is the most recently
 * allocated object and sets left or right itself. The placeholder copies the wrapper's properties.
 * It goes inline into the current text destination, or else into the nearest block container.
 */
using ibex4.logical;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.logging;
using ibex4.renderer;
using ibex4.collections;
using ibex4.intermediateformat;
using ibex4.interfaces;
using ibex4.constants;

namespace ibex4.xml.tags;

internal class WrapperTag :TagForElementsWhichCanBeBlockOrInline
{
    public override void start(
        FRenderingContext rc,
        XMLContext context,
        ExtendedMap<string, string> attrs,
        ibex4.intermediateformat.IFIterator Itr = null)
    {
        ObjectWithAttributes containing_block = context.peek();

        FOWrapper tmp = new FOWrapper(rc);
        tmp.SetProperties_ZOrder_Parent(attrs, context, false);
        context.pushWrapper(tmp);
    }

    public override void end(FRenderingContext rc, XMLContext context)
    {
        ObjectWithAttributes? o = context.popWrapper();
        // The object-number test holds only when no object was allocated after this wrapper was
        // created.
        if (o != null && o is FOWrapper && o.ObjectNumberInternal == rc.getLastAllocatedObjectNumber())
        {
            FOWrapper fow = (FOWrapper)o;
            // Only left or right set directly on the wrapper count here; inherited values never
            // produce a placeholder.
            if (fow.GetHasPropertyNotInherited(Ids.LEFT) || fow.GetHasPropertyNotInherited(Ids.RIGHT))
            {
                ObjectWithAttributes o2 = context.peek();
                if (o2 != null)
                {
                    if (o2.getCanContainInlineLevelChildren())
                    {
                        FOWrapper_Placeholder_Inline tmp = new FOWrapper_Placeholder_Inline(rc);
                        tmp.setProperties(fow.getProperties());
                        // The attributes are null because the placeholder's properties were
                        // already copied from the wrapper on the previous line.
                        tmp.SetProperties_ZOrder_Parent(null, context, true);
                        Tag.appendInlineToCurrentTextDestination(context, tmp);
                        return;
                    }
                    else
                    {
                        FOWrapper_Placeholder_BlockLevel tmp = new FOWrapper_Placeholder_BlockLevel(rc);
                        tmp.setProperties(fow.getProperties());
                        tmp.SetProperties_ZOrder_Parent(null, context, true);

                        // The walk climbs the parents starting from the stack top and stops at the
                        // first block container. It gives up at an FOFlow, so the placeholder
                        // never leaves the flow. Every other ancestor passed on the way logs a
                        // warning.
                        ObjectWithAttributes? parent_fo = o2;
                        while (parent_fo != null)
                        {
                            if (parent_fo.getCanContainBlockLevelChildren())
                            {
                                ((IContainBlocks)parent_fo).add(tmp);
                                return;
                            }
                            else if (parent_fo is FOFlow)
                            {
                                return;
                            }
                            else
                            {
                                Logger.getLogger().warning(
                                    "found a " + tmp.getDescriptionForErrorMessages() + " at " +
                                    tmp.getXMLLocation() + " inside a " + parent_fo.getDescriptionForErrorMessages()
                                );
                            }
                            parent_fo = parent_fo.getParent();
                        }
                    }
                }
            }
        }
    }
}
