/*
 * Builds the PDF cross-reference table. The caller fills the array from getOffsets with each
 * object's byte position, indexed by object number, and records where the table starts with
 * setStartAddress. writeAsPDF then emits the "xref" header and one fixed-width line per entry.
 */
using ibex4.interfaces;
using ibex4.renderer;
using System;
using System.Text;

namespace ibex4.destinations.pdf
{
    class CrossReferenceSection : IWriteableAsPDF
    {
        private long[] _offsets;
        private long startAddress;

        public CrossReferenceSection(int objects)
        {
            // Holds one slot more than the object count because slot 0 is the free-list head and
            // object numbers start at 1; for 3 objects the array has 4 entries.
            _offsets = new long[objects + 1];
            _offsets[0] = 0;
        }

        public int getCountOfEntries()
        {
            return _offsets.Length;
        }

        /// <summary>
        /// Pads by prefixing 35 zeros and keeping the last len characters, so putLeadingZeros(42,
        /// 5) gives "00042"; a number wider than len keeps only its rightmost digits.
        /// </summary>
        public static String putLeadingZeros(long number, int len)
        {
            StringBuilder buff = new StringBuilder("");
            buff.Append("00000000000000000000000000000000000").Append(number);
            return buff.ToString(buff.Length - len, len);
        }

        public void writeAsPDF(FRenderingContext rc)
        {
            StringBuilder buf = new StringBuilder();

            rc.write("xref\n")
                .write("0 ")
                .write(getCountOfEntries())
                .write("\n");

            for (int j = 0; j < _offsets.Length; j++)
            {
                buf.Length = 0;
                // Entry 0 is written as free, with offset 0 and generation 65535. Every other
                // entry is in use with generation 0, so offset 1234 becomes "0000001234 00000 n".
                if (j == 0)
                    buf.AppendFormat("{0:0000000000} {1:00000} f \n", 0, 65535);
                else
                    buf.AppendFormat("{0:0000000000} {1:00000} n \n", _offsets[j], 0);
                rc.write(buf);
            }
        }

        public long getStartAddress()
        {
            return startAddress;
        }

        public void setStartAddress(long n)
        {
            startAddress = n;
        }

        public long[] getOffsets()
        {
            return _offsets;
        }
    }
}
