/*
 * Holds the text shown on a worker tag and rebuilds its barcode by parsing the stored employee and
 * sequence strings and passing them to WorkerTag.MakeWorkerTagLabel.
 */
using System;
using Yummy.Hardware;
using Yummy.Work;

namespace Yummy.Packing;

public class WorkerTagViewModel
{
    public WorkerTagViewModel(string barcodeEncodedValue, string barcodeLabel, string employeeId, string employeeName, string sequenceNumber)
    {
        this.BarcodeEncodedValue = barcodeEncodedValue;
        this.BarcodeLabel = barcodeLabel;
        this.EmployeeId = employeeId;
        this.EmployeeName = employeeName;
        this.SequenceNumber = sequenceNumber;
    }

    public string BarcodeEncodedValue { get; private set; }
    public string BarcodeLabel { get; private set; }
    public string EmployeeId { get; private set; }
    public string EmployeeName { get; private set; }
    public string SequenceNumber { get; private set; }

    /// <summary>
    /// Validation runs first so a bad string raises an ArgumentException naming the offending value
    /// instead of a FormatException; BarcodeEncodedValue is not used to build the result.
    /// </summary>
    public Scancode GetBarcode()
    {
        if (!int.TryParse(EmployeeId, out int empId))
            throw new ArgumentException($"Incorrect employee id: {EmployeeId}");

        if (!int.TryParse(SequenceNumber, out int seqId))
            throw new ArgumentException($"Incorrect sequence id: {SequenceNumber}");

        var scancode = WorkerTag.MakeWorkerTagLabel(empId, seqId);

        return scancode;

    }
}
