/*
 * Holds a print batch of employee ID cards. A job pairs a card layout with a fixed list of items
 * and a copy count. Each item derives its barcode type, barcode value, printed identity and
 * expected scan text from one employee and the chosen encoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Employees;
using Yummy.Hardware;

namespace ZensaRix.People;

/// <summary>
/// Immutable print job of prepared ID card items.
/// </summary>
public sealed class IdCardPrintJob
{
    public IdCardPrintJob(IdCardLayout layout, IEnumerable<IdCardPrintItem> items, int copies = 1)
    {
        Layout = layout;
        // ToArray copies the sequence, so later changes to the caller's collection do not alter
        // the job. A null sequence throws, but an empty one is accepted.
        Items = (items ?? throw new ArgumentNullException(nameof(items))).ToArray();
        // Zero or negative copy counts are raised to one; for example, copies 0 gives Copies 1.
        Copies = Math.Max(1, copies);
    }

    public IdCardLayout Layout { get; }
    public IReadOnlyList<IdCardPrintItem> Items { get; }
    public int Copies { get; }
}

public sealed class IdCardPrintItem
{
    public IdCardPrintItem(EmployeeCardVM employee, IdCardEncoding encoding)
    {
        Employee = employee ?? throw new ArgumentNullException(nameof(employee));
        Encoding = encoding;
    }

    public EmployeeCardVM Employee { get; }
    public IdCardEncoding Encoding { get; }

    public BarcodeType BarcodeType => Encoding == IdCardEncoding.WorkerId
        ? BarcodeType.WorkerId
        : BarcodeType.EmployeeId;

    /// <summary>
    /// Employee ID encoding pads to four digits: EmployeeId 42 gives "0042" and a missing id gives
    /// "0000". Longer ids keep all their digits.
    /// </summary>
    public string BarcodeValue => Encoding == IdCardEncoding.WorkerId
        ? Employee.WorkerCode
        : Employee.EmployeeId.GetValueOrDefault().ToString("0000");

    public string IdentityDisplay =>
        Encoding == IdCardEncoding.WorkerId ? Employee.WorkerCode : Employee.IdDisplay;

    public string EncodingLabel =>
        Encoding == IdCardEncoding.WorkerId ? "Universal ID" : "Employee ID";

    /// <summary>
    /// Prefixes the barcode value with a lowercase w for worker encoding or an uppercase E
    /// otherwise; for example, EmployeeId 42 gives "E0042".
    /// </summary>
    public string ExpectedScan =>
        Encoding == IdCardEncoding.WorkerId ? $"w{BarcodeValue}" : $"E{BarcodeValue}";
}
