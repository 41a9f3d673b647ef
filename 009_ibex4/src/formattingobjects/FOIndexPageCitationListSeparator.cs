using ibex4.renderer;

namespace ibex4.formattingobjects
{
    /// <summary>
    /// Used by the parser for the structure created by the parser 
    /// to represent the index. It is an inline that separates
    /// a sequence of page numbers.
    /// </summary>
    internal class FOIndexPageCitationListSeparator : FOInlineWithByteOffsetForIndexing
    {
        /// <summary>
        /// Carries no state of its own; only the byte offset inherited from the base class is
        /// recorded.
        /// </summary>
        public FOIndexPageCitationListSeparator(FRenderingContext rc) : base(rc) { }
    }
}
