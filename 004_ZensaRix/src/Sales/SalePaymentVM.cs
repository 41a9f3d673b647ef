/*
 * Wraps one sale payment for editing and turns it into sale events. Save emits an added event that
 * carries a copy of the record with the edited date, amount and notes. Delete emits a deleted
 * event that carries the record as it was first loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Sales;
using Yummy.Types;

namespace ZensaRix.Sales;

/// <summary>
/// A payment recorded on the sale being worked on, or the pending one being entered. Only a
/// recorded payment can be deleted.
/// </summary>
public class SalePaymentVM : BindableBase
{
    private readonly SalePayment record;
    private readonly Guid saleGuid;
    private DateTime paymentDate;
    private decimal amount;
    private string notes;

    public SalePaymentVM(SalePayment record, Guid saleGuid) : this(record, saleGuid, false) { }

    /// <summary>
    /// Copies the record's values into the editable fields. recorded is true only when the instance
    /// is built through FromRecords, and that is what makes CanDelete true.
    /// </summary>
    private SalePaymentVM(SalePayment record, Guid saleGuid, bool recorded)
    {
        this.record = record;
        this.saleGuid = saleGuid;
        paymentDate = record.PaidOn;
        amount = record.Amount;
        notes = record.Notes;
        CanDelete = recorded;
    }

    public static IEnumerable<SalePaymentVM> FromRecords(IEnumerable<SalePayment> records, Guid saleGuid)
        => records.Select(a => new SalePaymentVM(a, saleGuid, true)).ToArray();

    public DateTime PaymentDate { get => paymentDate; set => SetProperty(ref paymentDate, value); }
    public decimal Amount { get => amount; set => SetProperty(ref amount, value); }
    public string Notes { get => notes; set => SetProperty(ref notes, value); }

    public bool CanDelete { get; }

    /// <summary>
    /// The with-copy leaves the held record at its loaded values. Each call gets a fresh event guid
    /// and a CreatedAt of now.
    /// </summary>
    public SalePaymentAddedEvent Save()
        => new SalePaymentAddedEvent(Guid.NewGuid(), saleGuid, record with { PaidOn = paymentDate, Amount = amount, Notes = notes, CreatedAt = DateTimeOffset.Now });

    public SalePaymentDeletedEvent Delete()
        => new SalePaymentDeletedEvent(Guid.NewGuid(), saleGuid, record);
}
