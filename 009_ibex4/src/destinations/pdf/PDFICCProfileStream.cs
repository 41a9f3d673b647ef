using ibex4.renderer;

namespace ibex4.destinations.pdf
{
    // Dictionary with stream that contains the PDF form of an ICC profile.
    class PDFICCProfileStream : PDFDictionaryWithStream
    {
        /// <summary>
        /// Object number 0, compression allowed, with no content until appended.
        /// </summary>
        public PDFICCProfileStream()
            : base(new FPDFObjectNum(0))
        {
        }
    };
}
