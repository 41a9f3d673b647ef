/*
 * Queries payrun state for a single week or a range of weeks, and STP reporting history, from the
 * web API's "payrun" routes. Week-based routes carry the week's year and week number as two
 * segments, date-based routes format dates as yyyy-MM-dd, and Guid-based routes use the hyphenated
 * D format. Most methods turn a failed result message into an empty list or a neutral value, so a
 * failure looks like no data. The timeline and reporting-case lookups throw
 * InvalidOperationException instead, and HasSubmittedThisFY passes the message back for the caller
 * to check.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Payroll;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Payroll
{
	public class PayrunWebQuery : IPayrunQuery, IStpTimelineQuery
	{
		private const string payrunPath = "payrun";

		private readonly YummyWebApiClient webapi;

		public PayrunWebQuery(YummyWebApiClient webapi)
		{
			this.webapi = webapi;
		}

		public async Task<IEnumerable<EmployeePayPending>> GetEmployeesPayPendingAsync(YummyWeek week)
		{
			var res = await webapi
				.GetResultMessageAsync<IEnumerable<EmployeePayPending>>($"{payrunPath}/employeespaypending/{week.Year}/{week.Week}");
			return res.Success ? res.Result : new List<EmployeePayPending>();
		}

		public async Task<IEnumerable<EmployeePayPendingLocation>> GetEmployeesPayPendingLocationAsync(YummyWeek week)
		{
			var res = await webapi
				.GetResultMessageAsync<IEnumerable<EmployeePayPendingLocation>>($"{payrunPath}/employeespaypendinglocation/{week.Year}/{week.Week}", 180);
			return res.Success ? res.Result : new List<EmployeePayPendingLocation>();
		}

		public async Task<IEnumerable<PayrunSummary>> GetPayrunSummariesAsync(
			YummyWeek start, YummyWeek end, bool stpOnly = false)
		{
			// Requesting STP-only summaries fails with ArgumentException before any request is
			// sent.
			if (stpOnly)
				throw new ArgumentException("Yeah we don't do that here");
			var res = await webapi
				.GetResultMessageAsync<IEnumerable<PayrunSummary>>(
					$"{payrunPath}/summaries/{start.Year}/{start.Week}/{end.Year}/{end.Week}");
			return res.Success ? res.Result : new List<PayrunSummary>();
		}

		public async Task<PayrunSummary> GetPendingAsync(YummyWeek week)
		{
			var res = await webapi
				.GetResultMessageAsync<PayrunSummary>($"{payrunPath}/pending/{week.Year}/{week.Week}", 100);
			// On failure, a placeholder summary for the week is built with its default pay date
			// and zero for its three numeric arguments, rather than returning null.
			return res.Success
				? res.Result
				: new PayrunSummary(PayrunSummary.GetDefaultPayDate(week), week,
					0, 0, 0);
		}

		public async Task<IEnumerable<DailyPickRateOverride>> GetPickRateOverridesAsync(YummyWeek week)
		{
			var res = await webapi
				.GetResultMessageAsync<IEnumerable<DailyPickRateOverride>>($"{payrunPath}/pickrateoverrides/{week.Year}/{week.Week}");
			return res.Success ? res.Result : new List<DailyPickRateOverride>();
		}


		public async Task<bool> IsPayrunDoneAsync(YummyWeek week)
		{
			var res = await webapi.GetResultMessageAsync<bool>($"{payrunPath}/ispayrundone/{week.Year}/{week.Week}");
			// A failed request reads as not done, which is the same answer as a successful false.
			return res.Success && res.Result;
		}

		public async Task<IEnumerable<StpHistory>> GetStpHistoryAsync(YummyWeek week)
		{
			var res = await webapi
				.GetResultMessageAsync<IEnumerable<StpHistory>>($"{payrunPath}/stphistory/{week.Year}/{week.Week}");
			return res.Success ? res.Result : new List<StpHistory>();
		}

		public async Task<IEnumerable<StpHistory>> GetStpFinalsAsync(int fyEnding)
		{
			var res = await webapi
				.GetResultMessageAsync<IEnumerable<StpHistory>>($"{payrunPath}/stpfinals/{fyEnding}");
			return res.Success ? res.Result : new List<StpHistory>();
		}

		public async Task<IEnumerable<StpRunVM>> GetStpRunsAsync(DateTime periodStart, DateTime periodEnd)
		{
			var res = await webapi.GetResultMessageAsync<IEnumerable<StpRunVM>>(
				$"{payrunPath}/stpruns/{periodStart.ToString("yyyy-MM-dd")}/{periodEnd.ToString("yyyy-MM-dd")}");
			return res.Success ? res.Result : new List<StpRunVM>();
		}

		public async Task<IEnumerable<StpRunVM>> GetStpTimelineAsync(DateTime periodStart, DateTime periodEnd)
		{
			var route = $"{payrunPath}/stptimeline/v2/{periodStart:yyyy-MM-dd}/{periodEnd:yyyy-MM-dd}";
			var res = await webapi.GetResultMessageAsync<IEnumerable<StpRunVM>>(route);
			if (res.Success)
				return res.Result;

			// The server's message is appended after the fixed sentence, so it reaches whoever
			// catches the exception.
			throw new InvalidOperationException("The STP timeline could not be loaded. " + res.Message);
		}

		public async Task<IEnumerable<StpHistory>> GetStpReportingCaseAsync(Guid reportingCaseGuid)
		{
			var route = $"{payrunPath}/stpreportingcase/v2/{reportingCaseGuid:D}";
			var res = await webapi.GetResultMessageAsync<IEnumerable<StpHistory>>(route);
			if (res.Success)
				return res.Result;

			throw new InvalidOperationException("The STP reporting case could not be loaded. " + res.Message);
		}

		public async Task<IEnumerable<StpTransmissionEvidence>> GetStpTransmissionEvidenceAsync(Guid stpGuid)
		{
			// Failure here returns an empty list rather than throwing like the two v2 lookups
			// above.
			var route = $"{payrunPath}/stptransmissionevidence/{stpGuid:D}";
			var res = await webapi.GetResultMessageAsync<IEnumerable<StpTransmissionEvidence>>(route);
			return res.Success
				? res.Result
				: new List<StpTransmissionEvidence>();
		}

		public async Task<ResultMessage<bool>> HasSubmittedThisFY(int fyEnding, int contractorId)
		{
			// Only the fyEnding year and the contractor id go into the route, and the
			// ResultMessage is returned as is.
			return await webapi.GetExpectResultMessageAsync<bool>(
				$"{payrunPath}/hassubmitted/{fyEnding}/{contractorId}");
		}
	}
}
