/*
 * Wraps an FPointPath in a PDFPath and adds it under the current transform at the path's z-index;
 * an object of any other type is ignored.
 */
using ibex4.collections;
using ibex4.destinations.pdf.primitives;
using ibex4.constants;
using ibex4.logical;

namespace ibex4.destinations.pdf.writers;



internal class PathWriter : SegmentListHolderWriter
{
     
    public override void Write(WriterAdapter adapter, AreaStack stack, TransformationStack tstack,
        object obj, 
          bool add_objects, EPassType pass_type)
    {
        FPointPath path = obj as FPointPath;
        if (path == null)
        {
            return;
        }
        PDFPath path2 = new PDFPath(path);
        adapter.addObject(tstack.peek(), path2, path.z_index, add_objects);
    }
}
