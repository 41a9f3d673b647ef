namespace Yummy.Work;

using System;
using Yummy.Hardware;

/// <summary>
/// Encodes an employee id and a sequence as one base 62 label. ParseLabel uses only the label's
/// length to decide where the employee part ends.
/// </summary>
public class WorkerTag
{
    private const int Base = 62;

    public WorkerTag(int employeeId, int sequence)
    {
        EmployeeId = employeeId;
        Sequence = sequence;
    }

    public int EmployeeId { get; private set; }

    public int Sequence { get; private set; }

    public Scancode GetBarcode()
    {
        return MakeWorkerTagLabel(EmployeeId, Sequence);
    }

    public override string ToString()
    {
        return $"{EmployeeId},{Sequence}";
    }

    /// <summary>
    /// Layouts: an employee below 3844 (62^2) gives 2+4 = 6 characters. Otherwise the employee
    /// takes 3 characters and the sequence takes 2 if below 3844, else 4, giving 5 or 7. Example:
    /// employee 5000, sequence 10 gives 5 characters.
    /// </summary>
    public static Scancode MakeWorkerTagLabel(int employeeId, int sequence)
    {
        (int empLength, int seqLength) = getCodeLengths(employeeId, sequence);

        // Negative employees, and employees from 238328 (62^3) up, throw here.
        if (!validateLength(employeeId, empLength))
        {
            throw new OverflowException($"MakeWorkerTagLabel: EmployeeId ({employeeId}) too large to fit into barcode format!");
        }

        // Negative sequences, and sequences from 14776336 (62^4) up, throw here.
        if (!validateLength(sequence, seqLength))
        {
            throw new OverflowException($"MakeWorkerTagLabel: Sequence ({sequence}) too large to fit into barcode format!");
        }

        // Padding fixes each field's width; without it the total length would no longer tell
        // ParseLabel where to split.
        var code = Base62.ToString62(employeeId).PadLeft(empLength, '0');

        var scode = Base62.ToString62(sequence);

        scode = scode.PadLeft(seqLength, '0');

        code += scode;

        var barcode = new Scancode(BarcodeType.WorkerTag, code);

        return barcode;
    }

    private static bool validateLength(int testValue, int maxlength)
    {
        // True only for 0 <= testValue < 62^maxlength.
        return testValue < Math.Pow(Base, maxlength) && testValue >= 0;
    }

    private static (int,int) getCodeLengths(int employeeId, int sequence)
    {
        int emplength = 2;

        //in case the number is too large to fit
        if (!validateLength(employeeId, emplength))
        {
            emplength += 1;
        }

        //in case the number is too large to fit
        int seqlength = 2;

        // A two-character employee always gets four sequence characters, so no 4-character label
        // is ever made, which ParseLabel would reject.
        if (!validateLength(sequence, seqlength) || emplength == 4 || emplength == 2)
        {
            seqlength = 4;
        }

        return (emplength, seqlength);
    }

    public static (int EmployeeId, int Sequence) ParseLabel(string labelValue)
    {

        //Retired barcode format 3.0 removed the delimiter/separators that helped us parse WorkerTag:Sequence
        string label = labelValue.Trim();

        // Each length has one split: 8 is 4+4, 7 is 3+4, 6 is 2+4, 5 is 3+2. A null label throws
        // on Trim.
        if (label.Length == 8)
        {
            //8 characters means no delimiters, 4 Base62 digits for employee ID, 4 base62 for sequence
            bool empOk = Base62.Int32TryParseBase62(label[..4], out int empNumber);
            bool seqOk = Base62.Int32TryParseBase62(label.Substring(4, 4), out int pieceSeqNumber);
            if (!empOk) throw new ArgumentOutOfRangeException("emp");

            if (!seqOk) throw new ArgumentOutOfRangeException("seq");

            return (empNumber, pieceSeqNumber);
        }

        if (label.Length == 7)
        {
            //7 characters means no delimiters,3 Base62 digits for employee ID, 4 base62 for sequence
            //3 for employeeNumber is also the largest barcode label we can put out, equal to Base62.Int32ToBase62(Base62.MaxValue)
            bool empOk = Base62.Int32TryParseBase62(label[..3], out int empNumber);
            bool seqOk = Base62.Int32TryParseBase62(label.Substring(3, 4), out int pieceSeqNumber);
            if (!empOk) throw new ArgumentOutOfRangeException("emp");

            if (!seqOk) throw new ArgumentOutOfRangeException("seq");
            return (empNumber, pieceSeqNumber);
        }

        if (label.Length == 6)
        {
            //6 characters means no delimiters, version 3.0 bit only 2 Base62 digit for employeeId
            bool empOk = Base62.Int32TryParseBase62(label[..2], out int empNumber);
            bool seqOk = Base62.Int32TryParseBase62(label.Substring(2, 4), out int pieceSeqNumber);
            if (!empOk) throw new ArgumentOutOfRangeException("emp");

            if (!seqOk) throw new ArgumentOutOfRangeException("seq");
            return (empNumber, pieceSeqNumber);
        }

        if (label.Length == 5)
        {
            //5 characters means no delimiters, old style 3.0 barcode, 3 character employee ID and 2 character sequence
            bool empOk = Base62.Int32TryParseBase62(label[..3], out int empNumber);
            bool seqOk = Base62.Int32TryParseBase62(label.Substring(3, 2), out int pieceSeqNumber);
            if (!empOk) throw new ArgumentOutOfRangeException("emp");

            if (!seqOk) throw new ArgumentOutOfRangeException("seq");
            return (empNumber, pieceSeqNumber);
        }

        // Any length other than 5 to 8 characters is rejected here.
        throw new ArgumentOutOfRangeException("emp");
    }

    public static WorkerTag FromLabel(string label)
    {
        var (emp, seq) = ParseLabel(label);
        return new WorkerTag(emp, seq);
    }
}
