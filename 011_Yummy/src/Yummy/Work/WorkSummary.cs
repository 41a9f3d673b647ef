/*
 * Holds a read-only per-activity pay summary: how many workers, the pay type, unit and rate, the
 * total quantity and the resulting totals, all set once through the constructor.
 */
namespace Yummy.Work;

public class WorkSummary
{
    public WorkSummary(
        int activityId,
        string activityDescription,
        bool isPiecemeal,
        int workerCount,
        string payType,
        string payUnit,
        decimal payRate,
        double totalQty,
        decimal totalPay,
        decimal grossPayEstimate)
    {
        ActivityId = activityId;
        ActivityDescription = activityDescription;
        IsPiecemeal = isPiecemeal;
        WorkerCount = workerCount;
        PayType = payType;
        PayUnit = payUnit;
        PayRate = payRate;
        // The constructor's totalQty argument lands in TotalQuantity.
        TotalQuantity = totalQty;
        TotalPay = totalPay;
        GrossPayEstimate = grossPayEstimate;
    }

    public int ActivityId { get; private set; }

    public string ActivityDescription { get; private set; }

    public bool IsPiecemeal { get; private set; }

    public int WorkerCount { get; private set; }

    public string PayType { get; private set; }

    public string PayUnit { get; private set; }

    public decimal PayRate { get; private set; }

    /// <summary>
    /// Quantity is a double while rate and pay amounts are decimal, so mixing them in arithmetic
    /// needs an explicit conversion.
    /// </summary>
    public double TotalQuantity { get; private set; }

    public decimal TotalPay { get; private set; }

    public decimal GrossPayEstimate { get; private set; }
}
