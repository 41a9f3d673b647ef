/*
 * Fetches pay items, pay item costs and flattened pay items for a date range from the web API's
 * live payroll routes, optionally narrowed to one contractor. Each of the three methods builds a
 * route from the shared "payroll" prefix, both dates formatted as yyyy-MM-dd and an optional
 * contractor segment. It then requests that route as BSON with the same long timeout constant. A
 * successful result message is unwrapped and returned, while an unsuccessful one becomes a plain
 * Exception carrying the server's message, so callers must catch it rather than test for an empty
 * result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Payroll;
using Yummy.Serialisation;

namespace Yummy.Client.Payroll
{
    public class PayItemLiveWebQuery : IPayItemQuery
    {
        /// <summary>
        /// Shared by all three requests, in place of the literal 30 that the payslip query passes
        /// in the same argument position.
        /// </summary>
        private const int LivePayItemTimeoutSeconds = 300;
        private const string path = "payroll";
        private readonly YummyWebApiClient apiClient;

        public PayItemLiveWebQuery(YummyWebApiClient apiClient)
        {
            this.apiClient = apiClient;
        }

        public async Task<IEnumerable<PayItem>> GetPayItemsAsync(DateTime startDate, DateTime endDate,
            int? contractorId = null)
        {
            // A null contractorId adds nothing, so the route ends at the end date; a value of 42
            // appends "/42".
            var cid = contractorId.HasValue ? $"/{contractorId}" : "";
            var ret = await apiClient.GetExpectResultMessageAsync<IEnumerable<PayItem>>(
                $"{path}/payitemslive/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}{cid}", SerializationMethod.Bson, LivePayItemTimeoutSeconds);
            if (ret.Success)
                return ret.Result;
            throw new Exception(ret.Message);
        }

        public async Task<IEnumerable<PayItemFlat>> GetCostsAsync(DateTime startDate, DateTime endDate, int? contractorId = null)
        {
            var cid = contractorId.HasValue ? $"/{contractorId}" : "";
            var ret = await apiClient.GetExpectResultMessageAsync<IEnumerable<PayItemFlat>>(
                $"{path}/payitemcostslive/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}{cid}", SerializationMethod.Bson, LivePayItemTimeoutSeconds);
            if (ret.Success)
                return ret.Result;
            throw new Exception(ret.Message);
        }

        public async Task<IEnumerable<PayItemFlat>> GetPayItemFlatsAsync(DateTime startDate, DateTime endDate, int? contractorId = null)
        {
            var cid = contractorId.HasValue ? $"/{contractorId}" : "";
            var ret = await apiClient.GetExpectResultMessageAsync<IEnumerable<PayItemFlat>>(
                $"{path}/payitemflatslive/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}{cid}", SerializationMethod.Bson, LivePayItemTimeoutSeconds);
            if (ret.Success)
                return ret.Result;
            throw new Exception(ret.Message);
        }
    }
}
