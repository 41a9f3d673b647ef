using ibex4.renderer;

namespace ibex4.formattingobjects
{
    /// <summary>
    /// This class is used by the parser for the structure
    /// created by the parser to represent the index
    /// </summary>
    internal abstract class FOInlineWithByteOffsetForIndexing : FOBlock
    {
        /// <summary>
        /// Byte offset of this inline in the input, held so the index can be tied back to its
        /// position in the source. Zero until set.
        /// </summary>
        private long _byte_offset;

        public FOInlineWithByteOffsetForIndexing(FRenderingContext rc) : base(rc) { }

        /// <summary>
        /// Returns this so the call can be chained onto construction.
        /// </summary>
        public FOInlineWithByteOffsetForIndexing setByteOffset(long off)
        {
            this._byte_offset = off;
            return this;
        }

        public long getByteOffset()
        {
            return _byte_offset;
        }
    }
}
