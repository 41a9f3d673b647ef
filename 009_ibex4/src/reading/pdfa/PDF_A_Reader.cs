using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logical;

namespace ibex4.reading.pdfa;

/// <summary>
/// Reader for PDF/A metadata.
/// </summary>
class PDF_A_Reader : XMLEventReader
{
    /// <summary>Constructor</summary>
    public PDF_A_Reader()
    {
        // Only the pdfa element is mapped; its content is copied as metadata instead of being
        // dispatched.
        _eventMap.Add("pdfa", new PDFAEventHandler());
    }

    /// <summary>Return the iterator to be used by the superclass.</summary>
    /// <param name="iform">Intermediate format to be used to read its file.</param>
    /// <returns>Returns the PropertiesIterator for this object</returns>
    protected override IFIterator getIterator(FIntermediateFormat iform)
    {
        return iform.getPDF_A_Iterator();
    }

    /// <summary>
    /// Reading ends when the PDF/A node is on top of the stack.
    /// </summary>
    protected override bool finished(ObjectWithAttributes? node)
    {
        return node is FPDFANode;
    }
}
