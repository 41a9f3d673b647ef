/*
 * Records how much of one numbered row in a field has been completed for a piece-work record, as a
 * fraction kept between 0 and 1.
 */
using System;

namespace Yummy.Work
{
    public class PieceworkRow
    {


        public PieceworkRow(Int32 pieceworkRecordId, Int32 fieldNumber, Int32 rowNumber, Single completed)
        {
            // Both bounds are inclusive: 0 and 1 are accepted, while -0.1 or 1.01 throw before any
            // property is set.
            if (completed < 0 || completed > 1)
            {
                throw new ArgumentException("Row completion must be between 0 and 1", nameof(completed));
            }

            PieceworkRecordId = pieceworkRecordId;
            FieldNumber = fieldNumber;
            RowNumber = rowNumber;
            Completed = completed;
        }

        public Int32 PieceworkRecordId { get; private set; }

        public Int32 FieldNumber { get; private set; }
        
        public Int32 RowNumber { get; private set; }
        
        public Single Completed { get; private set; }

        /// <summary>
        /// Applies the same range check as the constructor. A rejected value throws and leaves the
        /// previous Completed value in place.
        /// </summary>
        public void SetCompleted(Single completed)
        {
            if (completed < 0 || completed > 1)
            {
                throw new ArgumentException("Row completion must be between 0 and 1", nameof(completed));
            }

            Completed = completed;
        }
    }
}
