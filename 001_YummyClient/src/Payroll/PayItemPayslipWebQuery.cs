/*
 * Fetches the same three kinds of pay item data as the live query, but from the payroll routes
 * ending in "payslip", optionally narrowed to one contractor. Each method formats both dates as
 * yyyy-MM-dd, appends "/" and the contractor id when one is given, and requests the route as BSON
 * with a literal 30 as the timeout argument. Success returns the unwrapped result, and failure
 * throws a plain Exception with the server's message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Payroll;
using Yummy.Serialisation;

namespace Yummy.Client.Payroll
{
    public class PayItemPayslipWebQuery : IPayItemQuery
    {
        private const string path = "payroll";
        private readonly YummyWebApiClient apiClient;

        public PayItemPayslipWebQuery(YummyWebApiClient apiClient)
        {
            this.apiClient = apiClient;
        }

        public async Task<IEnumerable<PayItem>> GetPayItemsAsync(DateTime startDate, DateTime endDate,
            int? contractorId = null)
        {
            var cid = contractorId.HasValue ? $"/{contractorId}" : "";
            // Only the date parts reach the server, because the yyyy-MM-dd format drops any time
            // of day on startDate or endDate.
            var ret = await apiClient.GetExpectResultMessageAsync<IEnumerable<PayItem>>(
                $"{path}/payitemspayslip/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}{cid}", SerializationMethod.Bson, 30);
            if (ret.Success)
                return ret.Result;
            throw new Exception(ret.Message);
        }

        public async Task<IEnumerable<PayItemFlat>> GetCostsAsync(DateTime startDate, DateTime endDate, int? contractorId = null)
        {
            var cid = contractorId.HasValue ? $"/{contractorId}" : "";
            var ret = await apiClient.GetExpectResultMessageAsync<IEnumerable<PayItemFlat>>(
                $"{path}/payitemcostspayslip/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}{cid}", SerializationMethod.Bson, 30);
            if (ret.Success)
                return ret.Result;
            throw new Exception(ret.Message);
        }

        public async Task<IEnumerable<PayItemFlat>> GetPayItemFlatsAsync(DateTime startDate, DateTime endDate, int? contractorId = null)
        {
            var cid = contractorId.HasValue ? $"/{contractorId}" : "";
            var ret = await apiClient.GetExpectResultMessageAsync<IEnumerable<PayItemFlat>>(
                $"{path}/payitemflatspayslip/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}{cid}", SerializationMethod.Bson, 30);
            if (ret.Success)
                return ret.Result;
            throw new Exception(ret.Message);
        }
    }
}
