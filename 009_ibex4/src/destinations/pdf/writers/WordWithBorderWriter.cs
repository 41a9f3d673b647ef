/*
 * Adds two helpers to WordWriter that draw an inline node's background or its borders at an offset
 * to its allocation edges. Each pushes the offset transform, draws, and pops it, so the stack
 * returns to its state on entry.
 */
using FInlineNode = ibex4.formattingobjects.inline.FInlineLevelNode;
using AreaStack = ibex4.collections.AreaStack;
using TransformationStack = ibex4.collections.TransformationStack;
using ObjectWithAttributes = ibex4.logical.ObjectWithAttributes;
using EPassType = ibex4.constants.EPassType;


namespace ibex4.destinations.pdf.writers
{
    class WordWithBorderWriter : WordWriter
    {
        protected void writeTransformedBackground(WriterAdapter adapter, AreaStack stack,
             TransformationStack tstack, FInlineNode word, bool add_objects)
        {
            tstack.push(TransformationHelper.makeTransform( 
                tstack, word, word.allocation_offset_left_edge, word.allocation_offset_top_edge));

            writeBackgroundOnly(adapter, stack, tstack, word, add_objects);
            tstack.pop();
        }

        /// <summary>
        /// Virtual so subclasses can override it, as ExternalGraphicWriter does. LeaderWriter calls
        /// it on top of its own start transform.
        /// </summary>
        protected virtual void writeTransformedBorders(WriterAdapter adapter, AreaStack stack,
                        TransformationStack tstack, FInlineNode word, bool add_objects)
        {
            tstack.push(TransformationHelper.makeTransform( 
                tstack, word, word.allocation_offset_left_edge, word.allocation_offset_top_edge));
            writeBordersOnly(adapter, stack, tstack, word, add_objects);
            tstack.pop();
        }

    }
}
