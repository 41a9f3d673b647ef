/*
 * Queries superannuation data from the remote web API through a shared YummyWebApiClient.
 * Contractor super records use the "payroll" prefix and come back as the client's ResultMessage.
 * Default-fund lookups use the "super" prefix and are unwrapped to a plain SuperFund.
 */
using Yummy.Types;
using Yummy.Payroll;
using Yummy.Serialisation;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Yummy.Client.Payroll
{
    /// <summary>
    /// SuperQuery is for querying the Super system of a remote serv
    /// </summary>
    public class SuperWebQuery : ISuperQuery
    {
        YummyWebApiClient webApi;
        const string payrollpath = "payroll";
        const string superpath = "super";

        public SuperWebQuery(YummyWebApiClient webApi)
        {
            this.webApi = webApi;
        }

        public async Task<ResultMessage<IEnumerable<EmployeeSuperRecord>>> GetContractorSuperAsync(System.DateTime periodStart, System.DateTime periodEnd, int contractorId)
        {
            // Dates are cut to their day and come before the contractor id in the path.
            var path = $"{payrollpath}/superp/{periodStart.Date.ToString("yyyy-MM-dd")}/{periodEnd.Date.ToString("yyyy-MM-dd")}/{contractorId}";
            return await webApi.GetExpectResultMessageAsync<IEnumerable<EmployeeSuperRecord>>(path, SerializationMethod.MetroJSON);
        }

        public Task<IEnumerable<SuperFund>> GetSuperFunds()
        {
            throw new System.NotSupportedException();
        }

        public async Task<SuperFund> GetDefaultSuperFund(int? contractorId = null)
        {
            // returns a null result message if it fails
            var path = $"{superpath}/defaultfund/{contractorId}";
            var resultMessage = await webApi.GetResultMessageAsync<SuperFund>(path);
            // When FailedOrNull is set, null is returned and the server's message is lost, so
            // callers must check for null.
            return resultMessage.FailedOrNull ? null : resultMessage.Result;
        }
    }
}
