/*
 * A start-to-end date span for payroll reporting.
 */
namespace Yummy.Payroll.Reporting;

public sealed record PayrollReportingPeriod(DateTime StartDate, DateTime EndDate)
{
    public const string AllocationBasis = "PaymentDate";

    /// <summary>
    /// Only the date parts are compared, so a same-day period passes whatever its times.
    /// </summary>
    public void Validate()
    {
        if (EndDate.Date < StartDate.Date)
            throw new InvalidOperationException("A payroll reporting period end date cannot precede its start date.");
    }
}
