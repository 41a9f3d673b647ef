using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Payroll;

namespace Yummy.Client.Payroll
{
    /// <summary>
    /// Reads the wage costs of work not yet paid in a pay run, worked out live from the recorded
    /// sessions and timesheets, by pay period or by day for a date range.
    /// </summary>
    public class LiveWageCostWebQuery : IPayrollCostQuery
    {
        private readonly YummyWebApiClient apiClient;

        public LiveWageCostWebQuery(YummyWebApiClient apiClient)
        {
            this.apiClient = apiClient;
        }

        public async Task<IEnumerable<PayrollCosts>> GetPayPeriodsAsync(DateTime startDate, DateTime endDate)
        {
            var url = $"payrollcost/live/periods/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}";
            var response = await this.apiClient.GetResultMessageAsync<IEnumerable<PayrollCosts>>(url, 30);
            if (response.Success)
            {
                return response.Result;
            }

            return new List<PayrollCosts>();
        }

        public async Task<IEnumerable<PayrollCosts>> GetDailyAsync(DateTime startDate, DateTime endDate)
        {
            var url = $"payrollcost/live/daily/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}";
            var response = await this.apiClient.GetResultMessageAsync<IEnumerable<PayrollCosts>>(url, 30);
            if (response.Success)
            {
                return response.Result;
            }

            return new List<PayrollCosts>();
        }
    }
}
