using ibex4.renderer;

namespace ibex4.destinations.pdf
{
    // Dictionary object that contains an ICC_BASED entry whose stream (PDF profile) defines the color space.
    class PDFICCColorSpace : PDFDictionary
    {
        /// <summary>
        /// Passes object number 0 to the base and adds no entries.
        /// </summary>
        public PDFICCColorSpace()
            : base(new FPDFObjectNum(0))
        {
        }
    };
}
