/*
 * Writes a block whose children are blocks: it records ids and index keys, pushes allocation and
 * then content transforms, writes the children, and pops both transforms in reverse order.
 * Background and borders are drawn only when the block produces areas of its own besides its
 * children. Descendant floats are written only when the block is a reference area. No overflow
 * clipping is applied here.
 */
using System;
using BlockWithBlockLevelChildren = ibex4.formattingobjects.BlockWithBlockLevelChildren;
using AreaStack = ibex4.collections.AreaStack;
using TransformationStack = ibex4.collections.TransformationStack;
using ObjectWoA = ibex4.logical.ObjectWithAttributes;
using EPassType = ibex4.constants.EPassType;
using FOBlockContainer = ibex4.formattingobjects.FOBlockContainer;


namespace ibex4.destinations.pdf.writers
{
    class BlockWithBlockLevelChildrenWriter : IDCollector, ibex4.interfaces.IPDFWriter
    {
        /// <summary>
        /// Being virtual, a subclass can replace the whole write sequence.
        /// </summary>
        public virtual void Write(WriterAdapter adapter,
                      AreaStack stack,
                      TransformationStack tstack,
                      Object obj,
                      bool add_objects,
                      EPassType pass_type)
        {
            if (!(obj is BlockWithBlockLevelChildren)) { return; }
            BlockWithBlockLevelChildren block = (BlockWithBlockLevelChildren)obj;

            CollectIdsAndIndexKeys(adapter, stack, tstack, block, add_objects);

            tstack.push(TransformationHelper.makeAllocationTransform(tstack, block));

            if (block.getGeneratesAnyAreasOtherThanChildren())
            {
                adapter.WriteBackground(stack, tstack, block, true, add_objects);
            }


            tstack.push(TransformationHelper.makeContentTransform(tstack, block));

            WriterFactory.WriteEnumerable(adapter, stack, tstack, block, add_objects, pass_type);
            // Floats are written from here only for reference areas; for other blocks this step is
            // skipped.
            if (block is ibex4.interfaces.AReferenceArea )
            {
                WriterFactory.WriteEnumerable(adapter, stack, tstack,
                    block.getFloatsDescendantFromThisRefArea(),
                    add_objects, pass_type);
            }

            // The content transform is popped before the borders, so the borders use the
            // allocation frame, the same one the background used.
            tstack.pop();

            if (block.getGeneratesAnyAreasOtherThanChildren())
            {
                adapter.WriteBorders(stack, tstack, block, add_objects);
            }

            tstack.pop();
        }
    }
}
