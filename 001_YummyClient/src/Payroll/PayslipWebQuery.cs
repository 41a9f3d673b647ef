/*
 * Fetches payslips, year-to-date figures and payslip item types from a remote web API through one
 * shared YummyWebApiClient. Each request path is built from the "payroll" prefix plus the ids and
 * dates given. Payslip queries receive PayslipDto1 records and pass each one through ToReal before
 * returning them as Payslip. The year-to-date queries hand back the client's ResultMessage
 * unchanged. A failed payslip response becomes a failed ResultMessage of the target type that
 * carries only the server's message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Serialisation;
using Yummy.Payroll;
using Yummy.Types;

namespace Yummy.Client.Payroll
{
    /// <summary>
    /// PayslipQuery is for querying the Payslip system of a remote serv
    /// </summary>
    public class PayslipWebQuery : IPayslipQuery
    {
        /// <summary>
        /// Shared by every query; the class holds no other state, so each call stands alone.
        /// </summary>
        YummyWebApiClient webApi;
        /// <summary>
        /// Prefix for every request path except the item-type query, which writes the same prefix
        /// out itself.
        /// </summary>
        const string path = "payroll";


        public PayslipWebQuery(YummyWebApiClient webApi)
        {
            this.webApi = webApi;
        }

        public async Task<ResultMessage<Payslip>> GetPayslip(int payslipId)
        {
            // Fetches the DTO form by id; the typed Payslip is built only after success is
            // confirmed.
            ResultMessage<PayslipDto1> ResultMessage = await webApi.GetExpectResultMessageAsync<PayslipDto1>($"{path}/payslip1byid/{payslipId}", SerializationMethod.MetroJSON);
            // On failure only the message is carried over, so Result is not read from a failed
            // response.
            if (!ResultMessage.Success) return ResultMessage<Payslip>.Fail(ResultMessage.Message);
            return ResultMessage<Payslip>.Succeed(ResultMessage.Result.ToReal(), ResultMessage.Message);
        }

        public async Task<ResultMessage<PayslipYtd>> GetPayslipYtd(int payslipId)
        {
            // Unlike GetPayslip, the PayslipYtd result is returned as-is, with no conversion step.
            return await webApi.GetExpectResultMessageAsync<PayslipYtd>($"{path}/payslipytdv2byid/{payslipId}", SerializationMethod.MetroJSON);
        }

        public async Task<ResultMessage<List<Payslip>>> GetPayslips(DateTime periodStart, DateTime periodEnd)
        {
            // Date keeps only the calendar day, so two DateTimes on the same day but at different
            // hours give the same path segment.
            ResultMessage<List<PayslipDto1>> ResultMessage = await webApi.GetExpectResultMessageAsync<List<PayslipDto1>>($"{path}/payslip1bydate/{periodStart.Date.ToString("yyyy-MM-dd")}/{periodEnd.Date.ToString("yyyy-MM-dd")}", SerializationMethod.MetroJSON);
            if (!ResultMessage.Success) return ResultMessage<List<Payslip>>.Fail(ResultMessage.Message);
            // Each DTO goes through ToReal into a new list, and the server's message is kept on
            // success too.
            return ResultMessage<List<Payslip>>.Succeed(ResultMessage.Result.Select(a => a.ToReal()).ToList(), ResultMessage.Message);
        }

        public async Task<ResultMessage<List<Payslip>>> GetPayslips(DateTime periodStart, DateTime periodEnd, int employeeId)
        {
            ResultMessage<List<PayslipDto1>> ResultMessage = await webApi.GetExpectResultMessageAsync<List<PayslipDto1>>($"{path}/payslip1byemployee/{employeeId}/{periodStart.Date.ToString("yyyy-MM-dd")}/{periodEnd.Date.ToString("yyyy-MM-dd")}", SerializationMethod.MetroJSON);
            if (!ResultMessage.Success) return ResultMessage<List<Payslip>>.Fail(ResultMessage.Message);
            return ResultMessage<List<Payslip>>.Succeed(ResultMessage.Result.Select(a => a.ToReal()).ToList(), ResultMessage.Message);
        }

        public async Task<ResultMessage<List<Payslip>>> GetPayslipsForContractor(DateTime periodStart, DateTime periodEnd, int contractorId)
        {
            ResultMessage<List<PayslipDto1>> ResultMessage = await webApi.GetExpectResultMessageAsync<List<PayslipDto1>>($"{path}/payslip1bycontractor/{contractorId}/{periodStart.Date.ToString("yyyy-MM-dd")}/{periodEnd.Date.ToString("yyyy-MM-dd")}", SerializationMethod.MetroJSON);
            if (!ResultMessage.Success) return ResultMessage<List<Payslip>>.Fail(ResultMessage.Message);
            return ResultMessage<List<Payslip>>.Succeed(ResultMessage.Result.Select(a => a.ToReal()).ToList(), ResultMessage.Message);
        }

        public async Task<ResultMessage<IEnumerable<Payslip>>> GetPayslipsForRecruiter(DateTime periodStart, DateTime periodEnd, int recruiterId)
        {
            ResultMessage<IEnumerable<PayslipDto1>> ResultMessage = await webApi.GetExpectResultMessageAsync<IEnumerable<PayslipDto1>>($"{path}/payslip1byrecruiter/{recruiterId}/{periodStart.Date.ToString("yyyy-MM-dd")}/{periodEnd.Date.ToString("yyyy-MM-dd")}", SerializationMethod.MetroJSON);
            if (!ResultMessage.Success) return ResultMessage<IEnumerable<Payslip>>.Fail(ResultMessage.Message);
            // ToList runs ToReal over the items once, so later enumeration of the IEnumerable
            // result does not run the conversion again.
            return ResultMessage<IEnumerable<Payslip>>.Succeed(ResultMessage.Result.Select(a => a.ToReal()).ToList(), ResultMessage.Message);
        }

        public async Task<ResultMessage<List<PayslipYtd>>> GetPayslipYtds(DateTime periodStart, DateTime periodEnd)
        {
            // The yyyy-MM-dd format is applied to the whole DateTime, but because it holds no time
            // parts the text matches the .Date form used by the payslip queries.
            return await webApi.GetExpectResultMessageAsync<List<PayslipYtd>>($"{path}/payslipytdv2bydate/{periodStart:yyyy-MM-dd}/{periodEnd:yyyy-MM-dd}", SerializationMethod.MetroJSON, 300);
        }

        public async Task<ResultMessage<List<PayslipYtd>>> GetPayslipYtds(DateTime periodStart, DateTime periodEnd, int employeeId)
        {
            return await webApi.GetExpectResultMessageAsync<List<PayslipYtd>>($"{path}/payslipytdv2byemployee/{employeeId}/{periodStart:yyyy-MM-dd}/{periodEnd:yyyy-MM-dd}", SerializationMethod.MetroJSON, 300);
        }

        public async Task<ResultMessage<List<PayslipYtd>>> GetPayslipYtdsForContractor(DateTime periodStart, DateTime periodEnd, int contractorId)
        {
            return await webApi.GetExpectResultMessageAsync<List<PayslipYtd>>($"{path}/payslipytdv2bycontractor/{contractorId}/{periodStart:yyyy-MM-dd}/{periodEnd:yyyy-MM-dd}", SerializationMethod.MetroJSON, 300);
        }

        public async Task<ResultMessage<List<PayslipYtd>>> GetPayslipYtdsForRecruiter(DateTime periodStart, DateTime periodEnd, int recruiterId)
        {
            return await webApi.GetExpectResultMessageAsync<List<PayslipYtd>>($"{path}/payslipytdv2byrecruiter/{recruiterId}/{periodStart:yyyy-MM-dd}/{periodEnd:yyyy-MM-dd}", SerializationMethod.MetroJSON);
        }

        public async Task<ResultMessage<List<PayslipItemType>>> GetPayslipItemTypes()
        {
            // Reads the response body as a complete ResultMessage through GetAsync, rather than
            // through GetExpectResultMessageAsync, and names no serialisation method.
            return await webApi.GetAsync<ResultMessage<List<PayslipItemType>>>("payroll/payslipitemtypes");
        }
    }
}
