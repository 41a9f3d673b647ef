/*
 * Billing records. BillablePeriod holds one organisation's pay-period counts and its computed
 * charge, and is created through CreateNew. BillablePeriodsInvoicedEvent reports that an
 * organisation's periods within a date range received an invoice number. ApprovedBy and
 * InvoiceNumber on a new period stay null because CreateNew does not set them.
 */
using Yummy.Types;

namespace Yummy.QuabeTo;

public class BillablePeriod
{
    public int Id { get; private set; } 
    public string OrgCode { get; private set; }
    
    public DateTime PayPeriodStart { get; private set; }
    public DateTime PayPeriodEnd { get; private set; }
    
    public int Payslips { get; private set; }
    public int Workers { get; private set; }


    public decimal Quantity { get; private set; }
    public decimal UnitCost { get; private set; }
    public decimal Cost { get; private set; }
    
    public string Description { get; private set; }
    public DateTimeOffset GeneratedDate { get; private set; }
    public string? ApprovedBy { get; private set; }
    public string? InvoiceNumber { get; private set; }
    /// <summary>
    /// Cost is computed once from quantity and unit cost, e.g. 12.5 at 3.20 gives 40.000, and the
    /// private setters keep it fixed afterwards. GeneratedDate is the local time, with its offset,
    /// at creation.
    /// </summary>
    public static BillablePeriod CreateNew(string orgCode, DateTime periodStart, DateTime periodEnd, int payslips,
        int workers, decimal quantity, decimal unitCost, string description)
    {
        return new BillablePeriod()
        {
            Id = -1, // Indicates a new record that has not been persisted yet
            OrgCode = orgCode,
            PayPeriodStart = periodStart,
            PayPeriodEnd = periodEnd,
            Payslips = payslips,
            Workers = workers,
            Quantity = quantity,
            UnitCost = unitCost,
            Cost = quantity * unitCost,
            Description = description,
            GeneratedDate = DateTimeOffset.Now
        };
    }
}

public class BillablePeriodsInvoicedEvent : IYummyEvent
{
    public Guid Id { get; private set; }
    public string OrgCode { get; private set; }
    public DateTime PeriodStart { get; private set; }
    public DateTime PeriodEnd { get; private set; }

    public string InvoiceNumber { get; private set; }

    /// <summary>
    /// Fixed at 900 for every instance.
    /// </summary>
    public int EventStream => 900;

    public BillablePeriodsInvoicedEvent(Guid id, string orgCode, DateTime periodStart, DateTime periodEnd,
        string invoiceNumber, int eventStream = 900)
    {
        Id = id;
        OrgCode = orgCode;
        PeriodStart = periodStart;
        PeriodEnd = periodEnd;
        InvoiceNumber = invoiceNumber;
    }
    
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<BillablePeriodsInvoicedEvent>.Create(this, orgCode, username, stationName);
    }
}
