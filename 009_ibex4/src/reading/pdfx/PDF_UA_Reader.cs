using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logical;

namespace ibex4.reading.pdfx;

/// <summary>
/// Reader for PDF/UA structure tree.
/// </summary>
internal class PDF_UA_Reader : XMLEventReader
{
    /// <summary>Constructor</summary>
    public PDF_UA_Reader()
    {
        // Only the pdfua element is mapped; its content is captured as raw metadata by the handler
        // instead of being dispatched.
        _eventMap.Add("pdfua", new PDF_UA_EventHandler());
    }

    /// <summary>Return the iterator to be used by the superclass.</summary>
    /// <param name="iform">Intermediate format to be used to read its file.</param>
    /// <returns>Returns the PropertiesIterator for this object</returns>
    protected override IFIterator getIterator(FIntermediateFormat iform)
    {
        return iform.getPDF_UA_Iterator();
    }

    /// <summary>
    /// Ends reading once the PDF/UA node is on top; if the handler failed before pushing it, this
    /// condition is not met.
    /// </summary>
    protected override bool finished(ObjectWithAttributes? node)
    {
        return node is FPDFUANode ;
    }
}
