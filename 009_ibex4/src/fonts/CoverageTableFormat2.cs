/*
 * Coverage as ranges of consecutive glyph IDs, with coverage indices running on from one range to
 * the next in record order.
 */
namespace ibex4.fonts
{
    public class RangeRecord
    {
        public int StartGlyphID;
        public int EndGlyphID;
        public int StartCoverageIndex;
    }

    public class CoverageTableFormat2 : CoverageTable
    {
        public override int indexOf(int code_point)
        {
            int coverage_index = 0;
            for (int i = 0; i < RangeRecords.Length; i++)
            {
                if (code_point >= RangeRecords[i].StartGlyphID &&
                    code_point <= RangeRecords[i].EndGlyphID)
                {
                    return coverage_index + (code_point - RangeRecords[i].StartGlyphID);
                }
                // Adds the inclusive size of each range passed over. For example, with ranges
                // 10-12 and 20-21, glyph 21 first adds 3, then returns 3 + (21 - 20) = 4.
                coverage_index += RangeRecords[i].EndGlyphID - RangeRecords[i].StartGlyphID + 1;
            }
            // -1 when no range contains the glyph.
            return -1;
        }

        public override int getCount()
        {
            int result = 0;
            // Sums range sizes counting both ends; a range of 5-5 adds 1.
            for (int i = 0; i < RangeCount; i++)
            {
                RangeRecord rr = RangeRecords[i];
                result += (rr.EndGlyphID - rr.StartGlyphID) + 1;
            }
            return result;
        }

        public int RangeCount;
        public RangeRecord[] RangeRecords;
    }
}
