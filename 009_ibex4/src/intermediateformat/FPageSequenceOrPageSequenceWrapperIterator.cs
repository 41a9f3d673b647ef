/*
 * Steps through a list of headers, handing back only those typed page_sequence or
 * page_sequence_wrapper and skipping all others, such as flow or folio headers in the same list.
 * Callers loop on read() and fetch each match with getHeader().
 */
using ibex4.formattingobjects;

namespace ibex4.intermediateformat
{
    class FPageSequenceOrPageSequenceWrapperIterator
    {
        ExtendedList<object> _headers;
        int _index;
        IntermediateFormatHeader _header;

        public FPageSequenceOrPageSequenceWrapperIterator(ExtendedList<object> headers)
        {
            this._index = 0; this._headers = headers;
        }

        /// <summary>
        /// Skips entries that don't match, then returns the match and moves _index one past it. For
        /// example, [flow, page_sequence, page_sequence_wrapper] yields index 1, then index 2, then
        /// false. A null list returns false at once, and every entry must be an
        /// IntermediateFormatHeader for the cast to succeed.
        /// </summary>
        public bool read()
        {
            if (this._headers != null)
            {
                while (this._index < this._headers.size())
                {
                    IntermediateFormatHeader header = (IntermediateFormatHeader)this._headers[this._index];
                    if (header.type == EHeaderType.page_sequence_wrapper ||
                            header.type == EHeaderType.page_sequence)
                    {
                        break;
                    }
                    else
                    {
                        this._index++;
                    }
                }
            }
            if (this._headers != null && this._index < this._headers.size())
            {
                this._header = (IntermediateFormatHeader)this._headers[this._index];
                this._index++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the last match; after read() returns false it still holds the previous one, or
        /// null if none was found.
        /// </summary>
        public IntermediateFormatHeader getHeader()
        {
            return this._header;
        }
    }
}
