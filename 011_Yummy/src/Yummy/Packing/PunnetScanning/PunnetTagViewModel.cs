/*
 * Holds a punnet tag's fields as text for display and turns the employee, punnet type and sequence
 * number into integers to build a scan code through PunnetTag.MakeLabel.
 */
using System;
using Yummy.Hardware;

namespace Yummy.Packing.PunnetScanning;

public class PunnetTagViewModel
{
    public PunnetTagViewModel(
    string barcodeEncodedValue,
    string barcodeLabel,
    string employeeId,
    string employeeName,
    string punnetTypeId,
    string punnetTypeDescription,
    string sequenceNumber)
    {
        BarcodeEncodedValue = barcodeEncodedValue;
        BarcodeLabel = barcodeLabel;
        EmployeeId = employeeId;
        EmployeeName = employeeName;
        PunnetTypeId = punnetTypeId;
        PunnetTypeDescription = punnetTypeDescription;
        SequenceNumber = sequenceNumber;
    }

    public string BarcodeEncodedValue { get; private set; }
    public string BarcodeEncodedWithStartAndStop { get; private set; }
    public string BarcodeLabel { get; private set; }
    public string EmployeeId { get; private set; }
    public string EmployeeName { get; private set; }
    public string PunnetTypeId { get; private set; }
    public string PunnetTypeDescription { get; private set; }
    public string SequenceNumber { get; private set; }

    /// <summary>
    /// Only the employee, punnet-type and sequence strings are used here, not the stored barcode
    /// text. Each must parse as an int with default int.TryParse rules, so surrounding whitespace
    /// and a sign are accepted. For example, "0012" gives 12, while "A1", null or an empty string
    /// fails. The first field that fails throws an ArgumentException with its raw value.
    /// </summary>
    public Scancode GetBarcode()
    {
        if (!int.TryParse(EmployeeId, out int employeeId))
        {
            throw new ArgumentException("Incorrect emloyee id: " + EmployeeId);
        }
        if (!int.TryParse(PunnetTypeId, out int punnetTypeId))
        {
            throw new ArgumentException("Incorrect punnet type id: " + PunnetTypeId);
        }
        if (!int.TryParse(SequenceNumber, out int sequenceNumber))
        {
            throw new ArgumentException("Incorrect sequence id: " + SequenceNumber);
        }
        return PunnetTag.MakeLabel(employeeId, punnetTypeId, sequenceNumber);
    }
}
