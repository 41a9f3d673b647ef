/*
 * Turns a FilledRectangle area into a PDFRect covering its allocation box, filled with its
 * background colour, and hands it to the adapter under the current transform at the rectangle's
 * z-index.
 */
using ibex4.collections;
using ibex4.color;
using ibex4.destinations.pdf.primitives;
using ibex4.constants;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.destinations.pdf.writers;



internal class FilledRectangleWriter : SegmentListHolderWriter
{
     
    public override void Write(WriterAdapter adapter, AreaStack stack, TransformationStack tstack,
        object obj, 
        bool add_objects, EPassType pass_type)
    {
        // The as-cast yields null for any other type, so such an object is skipped silently.
        FilledRectangle rect = obj as FilledRectangle;
        if (rect == null)
        {
            return;
        }
        FOColour color = rect.background_color;
        PDFRect rect2 = new PDFRect(rect.allocation_offset_left_edge, rect.allocation_offset_top_edge,
            rect.allocation_ipd, rect.allocation_block_progression_dimension, color);
        adapter.addObject(tstack.peek(), rect2, rect.z_index, add_objects);
    }
}
