/*
 * Records that bound a reconciliation: a financial year window, a BAS period window, and a source
 * watermark. Window checks compare date parts only and include both ends.
 */
namespace Yummy.Payroll.Reconciliation;

public sealed record FinancialYearWindow(DateTime StartDate, DateTime EndDate)
{
    /// <summary>
    /// For example, Starting(2024) gives 1 July 2024 to 30 June 2025.
    /// </summary>
    public static FinancialYearWindow Starting(int year) =>
        new(new DateTime(year, 7, 1), new DateTime(year + 1, 6, 30));

    public bool ContainsPaymentDate(DateTime value) =>
        value.Date >= StartDate.Date && value.Date <= EndDate.Date;
}

public sealed record BasPeriodWindow(
    DateTime StartDate,
    DateTime EndDate,
    string PeriodReference)
{
    /// <summary>
    /// This throws InvalidOperationException for an end before the start or a blank reference;
    /// equal dates form a valid one-day period.
    /// </summary>
    public void Validate()
    {
        if (EndDate.Date < StartDate.Date)
            throw new InvalidOperationException("A BAS period end date cannot precede its start date.");

        if (string.IsNullOrWhiteSpace(PeriodReference))
            throw new InvalidOperationException("A BAS period requires an external period reference.");
    }

    public const string AllocationBasis = "PaymentDate";
}

public sealed record ReconciliationSourceWatermark(
    string Source,
    long RowCount,
    long? HighestSourceId,
    DateTimeOffset? LatestSourceTime,
    string Token);
