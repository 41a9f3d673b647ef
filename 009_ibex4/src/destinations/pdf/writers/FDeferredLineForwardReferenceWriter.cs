using ibex4.collections;
using ibex4.destinations.pdf.primitives;

namespace ibex4.destinations.pdf.writers;

/// <summary>
/// Puts a deferred line on its page: the page's XObject resources name the form that will hold
/// the line, the page content invokes it, and the catalog keeps the line so that
/// DeferredLineXObjectWriter writes the form once page numbers are known.
/// </summary>
internal class FDeferredLineForwardReferenceWriter
{
    public void write(WriterAdapter adapter, TransformationStack tstack, FDeferredLine deferred_line, bool add_objects)
    {
        // Passes that add no objects leave the page and the catalog untouched, so a line is
        // registered once.
        if (!add_objects)
        {
            return;
        }

        adapter.getXObjectDictionary().addEntry(new Name(deferred_line.getName()),
            new IndirectReference(deferred_line.getPDFObjectNumber()));

        // The form carries the line's own transforms, so it is invoked at the page origin.
        ForwardReferenceObject invocation = new ForwardReferenceObject(deferred_line.getName());
        adapter.AddForwardReferenceObject(tstack.peek(), invocation, deferred_line.getLine().z_index, add_objects);

        adapter.addDeferredLine(deferred_line);
    }
}
