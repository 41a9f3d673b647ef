/*
 * Declares one aggregate read for a reporting period, with an optional employer id that defaults
 * to null.
 */
using Yummy.Types;

namespace Yummy.Payroll.Reporting;

public interface IPayrollReportingQuery
{
    Task<ResultMessage<PayrollPeriodAggregate>> GetPeriodAggregateAsync(
        PayrollReportingPeriod period,
        int? employerId = null);
}
