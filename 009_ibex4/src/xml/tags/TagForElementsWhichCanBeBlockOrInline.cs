using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;
using ibex4.interfaces;

namespace ibex4.xml.tags;

/// <summary>
/// Base for elements that can be block-level or inline depending on their parent.
/// </summary>
internal abstract class TagForElementsWhichCanBeBlockOrInline :Tag
{
    /// <summary>This is the block we constructed while processing this element's start element.
    /// attach it to its parent.
    /// It can be a "child" of a normal block, like an fo:block or fo:table-cell, or any
    /// other element that can contain block-level content. This includes an fo:page-number, which can
    /// be placed inside a block-level fo:wrapper.
    ///
    /// Optionally it can be attached to the "root" flow, and thus considered as a direct child of
    /// of fo:region-page-area (in which case it will be an SRA and not a "normal" block).
    ///
    /// Optionally it can be attached to a static-content element if it looks like
    /// it has escaped from a fo:wrapper inside a static-content element.
    ///
    /// This element should NOT be contained inside a
    /// fo/reference-area/fo:table-and-caption element.
    /// </summary>
    public virtual void attachChildObjectToParent(XMLContext context, BlockLevelNode block)
    {
        // Attach to the *nearest* containing parent fo which can contain block-level children...
        ObjectWithAttributes? parent = block.getParent();
        // A block is added to at most one ancestor; reaching the flow stops the climb without
        // adding it there.
        while (parent != null)
        {
            if (parent.getCanContainBlockLevelChildren())
            {
                ((IContainBlocks)parent).add(block);
                return;
            }

            // ... EXCEPT that we must never break out of the flow!!!,
            // so these elements must never be put inside an fo:footnotes or
            // fo:marker element, despite the fact that those elements
            // are allowed to contain block-level content...
            else if (parent is FOFlow)
            {
                break;
            }

            // ... continue
            parent = parent.getParent();
        }

        // A block whose direct parent is a flow or static content is also given to the containing
        // region as an unpositioned normal block; if no region exists it is attached nowhere.
        if (block.getParent() is AbstractFlowOrStaticContent)
        {
            FORegion? containing_region = context.getContainingRegion();
            if (containing_region != null)
            {
                containing_region.addUnpositionedNormalBlock(block);
            }
        }
    }
}
