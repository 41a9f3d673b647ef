/*
 * Reads PAYG summaries and year-to-date payment summaries from the web API's "payg" routes for an
 * employee, a contractor or a whole financial year. The methods differ in how failure reaches the
 * caller. GetOneAsync unwraps the result message and throws on failure, the two ytd methods hand
 * the ResultMessage back unchecked, and the rest deserialize the response directly through
 * GetAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Payroll;
using Yummy.Serialisation;
using Yummy.Types;
namespace Yummy.Client.Payroll
{
    public class PaygWebQuery : IPaygQueries
    {

        private readonly YummyWebApiClient webapi;

        public PaygWebQuery(YummyWebApiClient webapi)
        {
            this.webapi = webapi;
        }

        public async Task<PaygSummary> GetOneAsync(YummyYear year, int employeeId, int contractorId)
        {
            // The request is sent as JSON, unlike the BSON used by the ytd routes, and year enters
            // the route through its string form.
            var ret = await webapi.GetExpectResultMessageAsync<PaygSummary>($"payg/one/{year}/{employeeId}/{contractorId}", SerializationMethod.Json);
	        if (ret.Success)
		        return ret.Result;
	        throw new Exception(ret.Message);
        }

        public async Task<IEnumerable<PaygSummary>> GetForContractorAsync(int year, int contractorId)
        {
	        // Wrapping the plain year lets this overload build the same route as the YummyYear
	        // overload below.
	        var yy = new YummyYear(year);
            return await webapi.GetAsync<IEnumerable<PaygSummary>>($"payg/{yy}/{contractorId}");
        }

        public async Task<IEnumerable<PaygSummary>> GetForContractorAsync(YummyYear year, int contractorId)
        {
            return await webapi.GetAsync<IEnumerable<PaygSummary>>($"payg/{year}/{contractorId}");
        }

		public async Task<int> CountForFYAsync(YummyYear financialYearEnd)
	    {
		    return await webapi.GetAsync<int>($"payg/count/{financialYearEnd}");
	    }

		public async Task<ResultMessage<PaymentSummaryYtd>> GetOneYtdAsync(DateTime periodStart, DateTime periodEnd, int employeeId, int contractorId)
	    {
		    // The caller must test Success on the returned message itself, since nothing here
		    // inspects it.
		    return await webapi.GetExpectResultMessageAsync<PaymentSummaryYtd>(
			    $"payg/ytd/v2/one/{periodStart:yyyy-MM-dd}/{periodEnd:yyyy-MM-dd}/{employeeId}/{contractorId}",
			    SerializationMethod.Bson);
	    }

		public async Task<ResultMessage<List<PaymentSummaryYtd>>> GetYtdForContractorAsync(DateTime periodStart, DateTime periodEnd, int contractorId)
	    {
		    return await webapi.GetExpectResultMessageAsync<List<PaymentSummaryYtd>>(
			    $"payg/ytd/v2/{periodStart:yyyy-MM-dd}/{periodEnd:yyyy-MM-dd}/{contractorId}",
			    SerializationMethod.Bson);
	    }
    }
}
