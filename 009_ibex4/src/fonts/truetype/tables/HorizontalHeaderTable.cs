/*
 * Plain field holder for horizontal header metrics, with ascender and descender kept as 16-bit
 * signed shorts.
 */
namespace ibex4.fonts.truetype.tables {

    class HorizontalHeaderTable {
        public short ascender;
        public short descender;
        public int numberOfHMetrics;
        public int lineGap;
        public int advanceWidthMax;
        public int minLeftSideBearing;
        public int minRightSideBearing;
        public int xMaxExtent;
    }
}
