/*
 * Builds request paths under "work" and passes each to the web API client, which returns its
 * result. The plain queries return the deserialized value directly. PullAfterAsync, PullSinceAsync
 * and GetPeriodAsync instead return a ResultMessage read with Newtonsoft serialization, which is
 * how the timesheet syncer consumes them. DateTime arguments are written as yyyy-MM-dd, so their
 * time of day is dropped. DateTimeOffset arguments go through Time, and the optional employee,
 * activity and station filters go through Filters into a query string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Serialisation;
using Yummy.Types;
using Yummy.Work;

namespace Yummy.Client.Work;

/// <summary>
/// Timesheets, activities and custom piecework batches from the "work" endpoint, and the
/// sequence query the timesheet syncer pulls raw clock records with. Times go into the path in
/// round-trip form, so their offsets are kept.
/// </summary>
public class TimesheetWebQuery(YummyWebApiClient api) : IWorkQuery, Yummy.Sync.ISequenceQuery<RawTimesheetRecord>
{
    const string path = "work";
    private readonly YummyWebApiClient webapi = api;

    public async Task<IEnumerable<TimesheetActivity>> GetActivitiesAsync()
    {
        return await webapi.GetAsync<IEnumerable<TimesheetActivity>>($"{path}/activity");
    }

    public async Task<IEnumerable<int>> GetWorkersWhoClockedOnAsAsync(DateTime date, int activityId)
    {
        // Only the calendar date reaches the server, so two calls on the same day with different
        // times ask for the same thing.
        return await webapi.GetAsync<IEnumerable<int>>($"{path}/clockedonas/{date:yyyy-MM-dd}/{activityId}");
    }

    public async Task<IEnumerable<PieceworkBatch>> GetCustomPiecemealBatchesForWeekAsync(DateTime date)
    {
        return await webapi.GetAsync<IEnumerable<PieceworkBatch>>($"{path}/piecework/batches/week/{date:yyyy-MM-dd}");
    }

    public async Task<IEnumerable<PieceworkBatch>> GetCustomPieceworkBatchesForPeriodAsync(DateTime start, DateTime end)
    {
        return await webapi.GetAsync<IEnumerable<PieceworkBatch>>($"{path}/piecework/batches/{start:yyyy-MM-dd}/{end:yyyy-MM-dd}");
    }

    public async Task<PieceworkBatch> GetCustomPiecemealBatchAsync(Guid batchId)
    {
        return await webapi.GetAsync<PieceworkBatch>($"{path}/piecework/batch/{batchId}");
    }

    public async Task<IEnumerable<TimesheetRecord>> GetTimesheetAsync(DateTimeOffset startTime, DateTimeOffset endTime, int? employeeId, int? activityId, string station = null)
    {
        // Filters appends nothing when no filter is set, so the path then ends at the end time.
        return await webapi.GetAsync<IEnumerable<TimesheetRecord>>($"{path}/timesheet/{Time(startTime)}/{Time(endTime)}{Filters(employeeId, activityId, station)}");
    }

    public async Task<IEnumerable<RawTimesheetRecord>> GetRawTimesheetAsync(DateTimeOffset startTime, DateTimeOffset endTime, int? employeeId, int? activityId, string station)
    {
        return await webapi.GetAsync<IEnumerable<RawTimesheetRecord>>($"{path}/timesheet/raw/{Time(startTime)}/{Time(endTime)}{Filters(employeeId, activityId, station)}");
    }

    public async Task<IEnumerable<RawTimesheetRecord>> GetRawTimesheetAfterAsync(int sequenceId)
    {
        // Unlike PullAfterAsync, this returns the bare list with no ResultMessage and takes no
        // since filter.
        return await webapi.GetAsync<IEnumerable<RawTimesheetRecord>>($"{path}/timesheet/raw/after/{sequenceId}");
    }

    public async Task<IEnumerable<TimesheetRecord>> GetTimesheetDeletedAsync(DateTimeOffset startTime, DateTimeOffset endTime)
    {
        return await webapi.GetAsync<IEnumerable<TimesheetRecord>>($"{path}/timesheet/deleted/{Time(startTime)}/{Time(endTime)}");
    }

    public async Task<IEnumerable<TimesheetRecord>> GetPossibleMidnightClockOffMatchesAsync(DateTime workDate, int maxHours)
    {
        return await webapi.GetAsync<IEnumerable<TimesheetRecord>>($"{path}/timesheet/midnightmatches/{workDate:yyyy-MM-dd}/{maxHours}");
    }

    public async Task<ResultMessage<IEnumerable<RawTimesheetRecord>>> PullAfterAsync(int afterSequenceId, DateTime? since = null)
    {
        // The since date is sent as a query parameter, not a path segment; when it is absent the
        // path ends at the sequence Id.
        var sinceQuery = since.HasValue ? $"?since={since.Value:yyyy-MM-dd}" : "";
        return await webapi.GetResultMessageAsync<IEnumerable<RawTimesheetRecord>>($"{path}/timesheet/raw/after/{afterSequenceId}{sinceQuery}", SerializationMethod.Newtonsoft);
    }

    public async Task<ResultMessage<IEnumerable<RawTimesheetRecord>>> PullSinceAsync(DateTimeOffset since)
    {
        return await webapi.GetResultMessageAsync<IEnumerable<RawTimesheetRecord>>($"{path}/timesheet/raw/since/{Time(since)}", SerializationMethod.Newtonsoft);
    }

    public async Task<ResultMessage<IEnumerable<RawTimesheetRecord>>> GetPeriodAsync(DateTime start, DateTime end)
    {
        // Takes whole dates and no filters, unlike GetRawTimesheetAsync, which takes offsets and
        // filters.
        return await webapi.GetResultMessageAsync<IEnumerable<RawTimesheetRecord>>($"{path}/timesheet/raw/{start:yyyy-MM-dd}/{end:yyyy-MM-dd}", SerializationMethod.Newtonsoft);
    }

    /// <summary>
    /// Percent-encoding turns the ':' and '+' of the round-trip string into escapes, so the value
    /// stays inside one path segment.
    /// </summary>
    private static string Time(DateTimeOffset time) => Uri.EscapeDataString(time.ToString("o"));

    private static string Filters(int? employeeId, int? activityId, string station)
    {
        var filters = new List<string>();
        if (employeeId.HasValue) filters.Add("employeeId=" + employeeId.Value);
        if (activityId.HasValue) filters.Add("activityId=" + activityId.Value);
        // The station name is free text, so it is escaped, while the ids are plain digits; a null
        // station and an empty one are both skipped.
        if (!string.IsNullOrEmpty(station)) filters.Add("station=" + Uri.EscapeDataString(station));
        // For example, employeeId 5, activityId null and station "A B" give
        // "?employeeId=5&station=A%20B", with pairs joined in that fixed order.
        return filters.Count == 0 ? "" : "?" + string.Join("&", filters);
    }
}
