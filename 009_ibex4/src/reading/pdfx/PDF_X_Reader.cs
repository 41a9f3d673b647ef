using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logical;

namespace ibex4.reading.pdfx;

/// <summary>
/// Reader for PDF/X structure tree.
/// </summary>
internal class PDF_X_Reader : XMLEventReader
{
    /// <summary>Constructor</summary>
    public PDF_X_Reader()
    {
        // Only the pdfx element has a handler; the reader stops once a PDF_X_Node is on top of the
        // stack.
        _eventMap.Add("pdfx", new PDF_X_EventHandler());
    }

    /// <summary>Return the iterator to be used by the superclass.</summary>
    /// <param name="iform">Intermediate format to be used to read its file.</param>
    /// <returns>Returns the PropertiesIterator for this object</returns>
    protected override IFIterator getIterator(FIntermediateFormat iform)
    {
        return iform.getPDF_X_Iterator();
    }

    /// <summary>
    /// Ends reading when the pdfx node pushed by the handler is on top.
    /// </summary>
    protected override bool finished(ObjectWithAttributes? node)
    {
        return node is PDF_X_Node;
    }
}
