/*
 * Represents a numbered row in a field and converts between a field/row pair and a five-character
 * base-36 barcode label: two characters for the field and three for the row. MakeRowLabel checks
 * the ranges, encodes each part and pads it with leading zeros. ParseLabel trims, upper-cases and
 * splits at character 2 to decode the parts. FromLabel builds a row of zero length from a label.
 */
using System;
using Yummy.Hardware;

namespace Yummy.Agronomy
{
    public class FieldRow
    {
        private const int Base = 36;

        public FieldRow(int fieldNumber, int rowNumber, int length)
        {
            FieldNumber = fieldNumber;
            RowNumber = rowNumber;
            Length = length;
        }

        public int FieldNumber { get; private set; }
        public int RowNumber { get; private set; }
        public int Length { get; private set; }

        /// <summary>
        /// The largest values a label can hold: 36² − 1 = 1295 for fields and 36³ − 1 = 46655 for
        /// rows.
        /// </summary>
        public static int MaxField { get { return ((Base * Base) - 1); } }
        public static int MaxRow { get { return (((Base * Base) * Base) - 1); } }

        /// <summary>
        /// Label = FFRRR in base 36
        /// FF field, RRR row so 5 characters, 1296 fields and 46,656 rows per field
        /// </summary>
        public static Scancode MakeRowLabel(int fieldNumber, int rowNumber)
        {
            var (fLength, rLength) = (2, 3);

            if (!validateLength(fieldNumber, fLength, Base))
            {
                throw new OverflowException($"MakeRowLabel: fieldNumber ({fieldNumber}) too large to fit into barcode format!");
            }

            if (!validateLength(rowNumber, rLength, Base))
            {
                throw new OverflowException($"MakeRowLabel: RowNumber ({rowNumber}) too large to fit into barcode format!");
            }

            // Padding keeps fixed positions so that ParseLabel can split after two characters. A
            // one-character field code gains a leading '0'.
            var fieldLabel = Base36.ToStringWithBase(fieldNumber, Base, 0).PadLeft(fLength, '0');
            var rowLabel = Base36.ToStringWithBase(rowNumber, Base, 0);
            rowLabel = rowLabel.PadLeft(rLength, '0');
            var label = fieldLabel + rowLabel;

            return new Scancode(BarcodeType.FieldRow, label);
        }

        private static bool validateLength(int testValue, int maxlength, int basevalue)
        {
            // Accepts 0 up to base^length − 1, which for rows is 0 to 46655. Both negative and
            // too-large values are rejected, and the caller reports either one as
            // OverflowException.
            return testValue < Math.Pow(basevalue, maxlength) && testValue >= 0;
        }

        public static (int, int) ParseLabel(string labelValue)
        {
            var scanvalue = labelValue.Trim().ToUpper();
            var fLength = 2;
            var rLength = 3;
            var fSuccess = true;
            var rSuccess = true;
            int fieldNumber;
            int rowNumber;

            // Only an exact five-character value is decoded. Any other length throws
            // ArgumentOutOfRangeException naming fieldNumber.
            if (scanvalue.Length == (fLength + rLength))
            {
                fSuccess = Base36.Int32TryParseWithBase(scanvalue.Substring(0, fLength), Base, 0, out fieldNumber);
                rSuccess = Base36.Int32TryParseWithBase(scanvalue.Substring(fLength, rLength), Base, 0, out rowNumber);
            }
            else
            {
                fSuccess = false;
                fieldNumber = 0;
                rowNumber = 0;
            }

            // The field result is checked first, so a label that is bad in both parts reports the
            // field.
            if (!fSuccess) { throw new ArgumentOutOfRangeException(nameof(fieldNumber)); }
            if (!rSuccess) { throw new ArgumentOutOfRangeException(nameof(rowNumber)); }
            return (fieldNumber, rowNumber);
        }

        public static FieldRow FromLabel(string label)
        {
            var (field, row) = FieldRow.ParseLabel(label);
            // A label carries no length, so it is set to 0; SetLength can fill it in later.
            return new FieldRow(field, row, 0);
        }

        public void SetLength(int length)
        {
            Length = length;
        }
    }
}
