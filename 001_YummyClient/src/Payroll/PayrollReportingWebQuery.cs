/*
 * Requests an aggregate of payroll figures for one reporting period, optionally for a single
 * employer, and returns the server's result message without unwrapping it.
 */
using System.Threading.Tasks;
using Yummy.Payroll.Reporting;
using Yummy.Types;

namespace Yummy.Client.Payroll
{
    public sealed class PayrollReportingWebQuery : IPayrollReportingQuery
    {
        private readonly YummyWebApiClient webApi;

        public PayrollReportingWebQuery(YummyWebApiClient webApi)
        {
            this.webApi = webApi;
        }

        public Task<ResultMessage<PayrollPeriodAggregate>> GetPeriodAggregateAsync(PayrollReportingPeriod period, int? employerId = null)
        {
            // An employerId of 7 adds "?employerId=7" after the dates, and null adds nothing.
            var employerQuery = employerId.HasValue ? $"?employerId={employerId.Value}" : string.Empty;
            return webApi.GetAsync<ResultMessage<PayrollPeriodAggregate>>(
                $"payroll/reporting/period/{period.StartDate:yyyy-MM-dd}/{period.EndDate:yyyy-MM-dd}{employerQuery}",
                30);
        }
    }
}
