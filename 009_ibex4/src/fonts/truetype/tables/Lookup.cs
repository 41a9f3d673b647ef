/*
 * Plain holder for one mark-to-base positioning lookup: raw offsets and counts, plus the coverage
 * tables and arrays that GPOSTable's queries index.
 */
namespace ibex4.fonts.truetype.tables {
    class Lookup {
        internal int PosFormat;
        internal int MarkCoverage;
        internal int BaseCoverage;
        internal int ClassCount;
        internal int MarkArrayOffset;
        internal int BaseArrayOffset;
        internal CoverageTable MarkGlyphsCoverageTable;
        internal CoverageTable BaseGlyphsCoverageTable;
        internal MarkArray MarkGlyphsArray;
        internal BaseArray BaseGlyphsArray;
    }
}
