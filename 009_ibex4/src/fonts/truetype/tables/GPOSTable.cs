/*
 * Holds data from a font's GPOS table and answers mark-positioning queries over its parsed Lookup
 * entries. getClassOfMark and getYAnchorOfMark search the lookups in order for the first whose
 * mark coverage contains the given code, then read that mark's class or anchor Y coordinate.
 * getYAnchorOfBase does the same against base coverage and picks the anchor for a class.
 * KerningSubTable and KerningTable hold kerning pair data in flat int arrays.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.interfaces;
using System;

namespace ibex4.fonts.truetype.tables {
    class GPOSTable {
        public short MajorVersion;
        public short MinorVersion;
        public int ScriptList;
        public int FeatureList;
        public int LookupList;
        public long FeatureVariations;

        public ExtendedMap<int, int> mark_ids = new ExtendedMap<int, int>();

        /// <summary>
        /// The query methods cast each element to Lookup in their foreach loops, so anything else
        /// stored here throws InvalidCastException.
        /// </summary>
        internal ExtendedList<Object> lookups = new ExtendedList<Object>();

        public int getClassOfMark(int code_point)
        {
            // The first lookup whose coverage contains the code decides the result; if its index
            // is outside the class array, -1 comes back without any later lookup being tried.
            foreach (Lookup lookup in lookups) {
                int mark_index = lookup.MarkGlyphsCoverageTable.indexOf(code_point);
                if (mark_index != -1) {
                    if (mark_index >= 0 && mark_index < lookup.MarkGlyphsArray.Classs.Length) {
                        return lookup.MarkGlyphsArray.Classs[mark_index];
                    }
                    else
                        return -1;
                }
            }
            return -1;
        }
        public int getYAnchorOfMark(int code_point)
        {
            foreach (Lookup lookup in lookups) {
                int mark_index = lookup.MarkGlyphsCoverageTable.indexOf(code_point);
                if (mark_index != -1) {
                    if (mark_index >= 0 && mark_index < lookup.MarkGlyphsArray.AnchorTables.Length) {
                        return lookup.MarkGlyphsArray.AnchorTables[mark_index].YCoordinate;
                    }
                    else
                        return -1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Two levels of bounds checking: base_index selects a base record, then classs selects one
        /// of its anchors, and either one out of range yields MARK_NOT_FOUND. Example: classs 1
        /// with a record holding two anchors returns AnchorTables[1].YCoordinate.
        /// </summary>
        public int getYAnchorOfBase(int glyph_index, int classs)
        {
            foreach (Lookup lookup in lookups) {
                int base_index = lookup.BaseGlyphsCoverageTable.indexOf(glyph_index);
                if (base_index != -1) {
                    if (base_index >= 0 && base_index < lookup.BaseGlyphsArray.BaseRecords.Length) {
                        if (classs >= 0 && classs < lookup.BaseGlyphsArray.BaseRecords[base_index].AnchorTables.Length) {
                            return lookup.BaseGlyphsArray.BaseRecords[base_index].AnchorTables[classs].YCoordinate;
                        }
                        return FontConstants.MARK_NOT_FOUND;                        
                    }
                    return FontConstants.MARK_NOT_FOUND;
                }
            }
            return FontConstants.MARK_NOT_FOUND;
        }
    }

    class KerningSubTable {
        public int length;
        public int coverage;
        public int version;
        public int nPairs;
        public int[] data;
        public const int INDEX_GLYPH1 = 0;
        public const int INDEX_GLYPH2 = 1;
        public const int INDEX_ADJUSTMENT = 2;
        public int getFormat( )
        {
            // The format lives in the bits above the low byte of coverage: 0x0201 gives 2, while
            // 0x0101 gives 1 and throws IbexException.
            int format = (this.coverage >> 8);
            switch ( format ) {
                case 0:
                case 2:
                    return format;
                default:
                    throw new ibex4.exceptions.IbexException( "font kerning table format must be 0 or 2" );
            }
        }
        public void allocateSpaceForPairs( int nAlloc )
        {
            // Allocates three ints per pair, matching the three INDEX_ constants; any previous
            // data array is replaced.
            data = new int[nAlloc * 3];
        }
    }
    class KerningTable {
        public  int nTables;
        public  KerningSubTable[] subTables;
    }

}
