/*
 * Loads payroll cost figures for a date range, either per pay period or per day, from the
 * "payrollcost" routes, passing 30 as the timeout argument. Both methods swallow a failed result
 * message and return a new empty list instead, so callers cannot tell a failed request from a
 * range with no costs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Payroll;

namespace Yummy.Client.Payroll
{
    public class PayrollCostWebQuery : IPayrollCostQuery
    {
        private readonly YummyWebApiClient apiClient;

        public PayrollCostWebQuery(YummyWebApiClient apiClient)
        {
            this.apiClient = apiClient;
        }

        public async Task<IEnumerable<PayrollCosts>> GetPayPeriodsAsync(DateTime startDate, DateTime endDate)
        {
            // Dates keep only yyyy-MM-dd, so the route covers whole days regardless of the time
            // parts.
            var url = $"payrollcost/periods/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}";
            var response = await this.apiClient.GetResultMessageAsync<IEnumerable<PayrollCosts>>(url, 30);
            if (response.Success)
            {
                return response.Result;
            }

            return new List<PayrollCosts>();
        }

        public async Task<IEnumerable<PayrollCosts>> GetDailyAsync(DateTime startDate, DateTime endDate)
        {
            var url = $"payrollcost/daily/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}";
            var response = await this.apiClient.GetResultMessageAsync<IEnumerable<PayrollCosts>>(url, 30);
            if (response.Success)
            {
                return response.Result;
            }

            return new List<PayrollCosts>();
        }
    }
}
