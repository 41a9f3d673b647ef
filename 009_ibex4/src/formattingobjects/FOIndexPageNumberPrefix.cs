using ibex4.renderer;

namespace ibex4.formattingobjects
{
/// <summary> Used by the parser for the structure
/// created by the parser to represent the index.
/// It is an inline that marks where prefixes are added at the point
/// where the page number will go.
/// </summary>
    internal class FOIndexPageNumberPrefix : FOInlineWithByteOffsetForIndexing
    {
    /// <summary>
    /// Carries no state of its own; only the byte offset inherited from the base class is recorded.
    /// </summary>
    public FOIndexPageNumberPrefix(FRenderingContext rc) : base(rc) {}
    }
}
