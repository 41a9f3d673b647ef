/*
 * Holds the counters and flags that layout keeps for one page-sequence. These are the number of
 * flow elements and pages seen so far, whether footnotes occur, its position among the document's
 * page sequences, a header offset, and which page masters are in use. There is no logic beyond
 * getting, setting and incrementing these values.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    /// <summary>
    /// implements http://www.w3.org/TR/2003/CR-xsl11-20030731/#page-sequence
    /// </summary>

    internal class FOPageSequence : FormattingObject
    {
        /// <summary>
        /// The same value is read and written through getHeaderOffset and setHeaderOffset.
        /// </summary>
        public long _creating_intermediate_format_header_offset;
        private int _pageSequenceCountWithinDocument;
        private bool _containsFootnotes;
        private int _pageCountInSequence;
        /// <summary>
        /// Public fields filled in by callers; OuterPageMaster may be either a simple master or a
        /// page-sequence master.
        /// </summary>
        public FFOSimplePageMaster CurrentSimplePageMaster;
        public FAbstractPageMaster OuterPageMaster;
        private int _flowElementCount;
        private bool _initialPageNumberAssigned;
        private ExtendedList<object> _staticContents = new ExtendedList<object>();

        public FOPageSequence(FRenderingContext rc) : base(rc) { }

        public bool hasInitialPageNumberBeenAssigned()
        {
            return _initialPageNumberAssigned;
        }

        public void setInitialPageNumberAssigned(bool b)
        {
            this._initialPageNumberAssigned = b;
        } //setInitialPageNumberAssigned

        public int getFlowElementCount()
        {
            return _flowElementCount;
        } //getFlowElementCount

        /// <summary>
        /// Both counters start at zero and only increase, and nothing in this class resets them.
        /// </summary>
        public void incrementFlowElementCount()
        {
            this._flowElementCount++;
        } //incrementFlowElementCount

        public int getPageCountInSequence()
        {
            return this._pageCountInSequence;
        }

        public void incPageCountInSequence()
        {
            this._pageCountInSequence++;
        } //incPageCountInSequence

        public override string getDescriptionForErrorMessages()
        {
            return "page-sequence";
        }

        public bool getContainsFootnotes()
        {
            return this._containsFootnotes;
        }

        public void setContainsFootnotes(bool contains)
        {
            this._containsFootnotes = contains;
        }

        public void setPageSequenceCountWithinDocument(int value)
        {
            this._pageSequenceCountWithinDocument = value;
        }

        public int getPageSequenceCountWithinDocument()
        {
            return _pageSequenceCountWithinDocument;
        }

        public long getHeaderOffset()
        {
            return _creating_intermediate_format_header_offset;
        }

        public void setHeaderOffset(long value)
        {
            this._creating_intermediate_format_header_offset = value;
        }
    }
}
