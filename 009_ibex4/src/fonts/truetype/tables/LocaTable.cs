/*
 * Stores one end-of-table integer through a getter and setter, and can be cloned as a shallow
 * copy.
 */
using System;
using ibex4.exceptions;

namespace ibex4.fonts.truetype.tables
{
    class LocaTable : ICloneable
    {
        private int endOfTable_ = 0;

        public int getEndOfTable()
        {
            return this.endOfTable_;
        }

        public void setEndOfTable(int end)
        {
            this.endOfTable_ = end;
        }

        public object Clone()
        {
            try
            {
                return MemberwiseClone();
            }
            catch (Exception ex)
            {
                // Any failure during copying is rethrown wrapped in IbexException.
                throw new IbexException(ex);
            }
        }
    }
}
