/*
 * Holds values from a TrueType head table and derives from them a unit conversion and
 * Windows-style bold and italic flags.
 */
using ibex4.exceptions;
using System;

namespace ibex4.fonts.truetype.tables {
    class HeadTable : ICloneable {

        public const int LOCA_FORMAT_LONG = 1;
        public const int LOCA_FORMAT_SHORT = 0;

        private int unitsPerEm_;
 
        /** in fontunits */
        public short  xMin;
        /** in fontunits */
        public short  xMax;
        /** in fontunits */
        public short  yMin;
        /** in fontunits */
        public short  yMax;

        public int macStyle;

        public int smallestReadablePX;

        public int formatOfLocaTable;

        public  int getUnitsPerEM( ) {
            return  unitsPerEm_;
        }
        public  void setUnitsPerEM( int n ) {
            this.unitsPerEm_ = n;
        }
        /// <summary>
        /// Rescales font units to a 1000-unit em with integer division: with 2048 units per em,
        /// 1024 becomes 500. A zero unitsPerEm, as before setUnitsPerEM is called, returns 0
        /// instead of dividing by zero.
        /// </summary>
        public int convertTTFToPDF( int n )
        {
            if ( unitsPerEm_ != 0 )
                return ( n * 1000 ) / unitsPerEm_;
            else
                return 0;
        }
        /// <summary>
        /// MemberwiseClone copies every field, and all of them are value types, so the copy is
        /// independent.
        /// </summary>
        public Object Clone( ) {
            try {
                return MemberwiseClone( );
            } catch ( Exception e ) {
                throw new IbexException( e );
            }
        }
        /// <summary>
        /// Tests bit 0 of macStyle, while bit 1 is tested for italic, so macStyle 3 reports both.
        /// </summary>
        public bool getWindowsIsBold( )
        {
            if ( (macStyle & 1) == 1 )
                return true;
            return false;
        }
        public bool getWindowsIsItalic( )
        {
            if ( (macStyle & 2) == 2 )
                return true;
            return false;
        }
    }
}
