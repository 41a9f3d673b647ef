namespace ibex4.destinations.pdf
{
    /// <summary>
    /// Widget annotations (form fields such as the signature field).
    /// </summary>
    static class PDFZoneWidget
    {
        /// <summary>
        /// Flags of an annotation's /F entry (PDF 1.7, 12.5.3).
        /// </summary>
        internal enum FWidgetAnnotationFlagEnum
        {
            /// <summary>The annotation is printed with the page.</summary>
            PrintFlag = 4
        }
    }
}
