/*
 * PendingRowspan pairs a cell with how many rows it still has to cover, and forwards column-range
 * questions to that cell. FOTableHeaderOrFooter is the shared base for table headers and footers.
 * It behaves like a table body that accepts block-level children and remembers a row for markers.
 */
using System;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.renderer;
using ibex4.utils;
using ibex4.collections;

namespace ibex4.formattingobjects.tables
{
    class PendingRowspan : ICloneable
    {

        public FOTableCell cell;
        public int rows_pending;

        /// <summary>
        /// MemberwiseClone is shallow: the copy points at the same cell and only rows_pending is
        /// copied as its own value.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public int getColumnNumberLowestZeroBased()
        {
            // Requires cell to be set; these calls go straight to it.
            return cell.getColumnNumberLowestZeroBased();
        }

        public int getColumnNumberHighestZeroBased()
        {
            return cell.getColumnNumberHighestZeroBased();
        }
    }



    abstract class FOTableHeaderOrFooter : FOTableBody, ICloneable
    {
        private FOTableRow _last_row_for_markers;

        public FOTableHeaderOrFooter(FRenderingContext rc)
            : base(rc)
        {
        }


        public override object Clone()
        {
            return (FOTableHeaderOrFooter)base.Clone();
        }

        /// <summary>
        /// Headers and footers accept block-level children.
        /// </summary>
        public override bool getCanContainBlockLevelChildren()
        {
            return true;
        }

        /// <summary>
        /// Stores the row as given; null is accepted and returned unchanged by
        /// getLastRowForMarkers.
        /// </summary>
        public void setLastRowForMarkers(FOTableRow last)
        {
            _last_row_for_markers = last;
        }

        public FOTableRow getLastRowForMarkers()
        {
            return _last_row_for_markers;
        }
    }
}
