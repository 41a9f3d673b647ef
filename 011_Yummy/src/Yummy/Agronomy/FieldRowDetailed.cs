/*
 * Immutable field row with a validity period. The constructor throws ArgumentException if the
 * expiry is earlier than the effective date or the length is negative. A null expiry sets no end,
 * and an expiry equal to the effective date is accepted.
 */
using System;

namespace Yummy.Agronomy
{
    public class FieldRowDetailed
    {
        public FieldRowDetailed(int fieldNumber, int rowNumber, int length, DateTime effectiveDate, DateTime? expiryDate)
        {
            if (expiryDate.HasValue && expiryDate < effectiveDate)
            {
                throw new ArgumentException("Expiry date can not be a date before the effective date", "expiryDate");
            } 
            if (length < 0)
            {
                throw new ArgumentException("Length can not be negative", "length");
            }
            FieldNumber = fieldNumber;
            RowNumber = rowNumber;
            Length = length;
            EffectiveDate = effectiveDate;
            ExpiryDate = expiryDate;
        }
        public int FieldNumber { get; }
        public int RowNumber { get; }
        public int Length { get; }

        public DateTime EffectiveDate { get; }
        public DateTime? ExpiryDate { get; }
    }
}
