using ibex4.formattingobjects;

namespace ibex4.intermediateformat
{
    class IntermediateFormatHeader
    {
        private static long __counter_base = 0;

        /// <summary>
        /// Records a unique number which is assigned to each header instance
        /// during construction. This is used as a hash key when writing
        /// the compiled object tree to the file.
        /// </summary>
        public long counter = 0;

        /// <summary>
        /// States what type of information is carried in a tag. If it is a
        /// PageSequenceHeader or RootHeader then largely this class will be used
        /// as a mechanism to extract the actual elements surrounded by this
        /// tag, as the tag itself carries no formatting information.
        /// </summary>
        public EHeaderType type = 0;

        /// <summary>
        /// States where in the file the contents of a tag exist. This is used
        /// by an iterator to navigate through a tree of intermediateformatheader
        /// instances, and access the subsequent formatting object instances
        /// contained therein.
        /// </summary>
        public long byte_offset = 0;

        /// <summary>
        /// States the line number where this element occurs in the original source
        /// </summary>
        public int lineNumber = 0;

        public string flowMapReference; // for page sequence
        public string initialPageNumber; // for page sequence
        public string flowName; // for static content or flow

        /// <summary>
        /// Contains a set of subheaders representing nested elements
        /// contained in the element this instance relates to.
        /// </summary>
        public ExtendedList<object> _subheaders = new ExtendedList<object>();

        /// <summary>
        /// Create a new default instance, and increment the counter
        /// </summary>
        public IntermediateFormatHeader()
        {
            // Counters wrap after 100001 values (0..100000), so they are unique only among headers
            // created within one such span. The static counter is not synchronised across threads.
            if (__counter_base > 100000)
                __counter_base = 0;
            counter = __counter_base++;
        }

        /// <summary>
        /// Returns a FPageSequenceOrPageSequenceWrapperIterator (based on the supplied list
        /// of result child elements ignoring the folio formatting objects.
        /// </summary>
        public FPageSequenceOrPageSequenceWrapperIterator getPageSequenceIterator()
        {
            return new FPageSequenceOrPageSequenceWrapperIterator(this._subheaders);
        }

        /// <summary>
        /// Returns true if there are no subheaders
        /// </summary>
        /// <returns></returns>
        public bool empty()
        {
            // A null list also counts as empty, since _subheaders is a public field and can be
            // replaced.
            return _subheaders == null || _subheaders.size() == 0;
        }

        public static bool empty(IntermediateFormatHeader header)
        {
            return header == null || header.empty();
        }

    }
}
