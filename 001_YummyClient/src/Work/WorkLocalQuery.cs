using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Client.DataStore;
using Yummy.Work;

namespace Yummy.Client.Work;

/// <summary>
/// The farm's work: activities and raw clock records are read from the local stores that their
/// syncers keep (the timesheet store for its window), and what the stores do not hold (earlier
/// records, worked periods, deleted and midnight records, piecework batches) from the web.
/// </summary>
public class WorkLocalQuery(Yummy.Types.IBasicQuery<TimesheetActivity, int> activities, TimesheetDatastore timesheetStore, TimesheetWebQuery webQuery) : IWorkQuery, IActivityQuery
{
    public Task<IEnumerable<TimesheetActivity>> GetAllAsync() => activities.GetAllAsync();

    public Task<IEnumerable<TimesheetActivity>> GetActivitiesAsync() => activities.GetAllAsync();

    public Task<IEnumerable<int>> GetWorkersWhoClockedOnAsAsync(DateTime date, int activityId) => webQuery.GetWorkersWhoClockedOnAsAsync(date, activityId);

    public Task<IEnumerable<PieceworkBatch>> GetCustomPiecemealBatchesForWeekAsync(DateTime date) => webQuery.GetCustomPiecemealBatchesForWeekAsync(date);

    public Task<IEnumerable<PieceworkBatch>> GetCustomPieceworkBatchesForPeriodAsync(DateTime start, DateTime end) => webQuery.GetCustomPieceworkBatchesForPeriodAsync(start, end);

    public Task<PieceworkBatch> GetCustomPiecemealBatchAsync(Guid batchId) => webQuery.GetCustomPiecemealBatchAsync(batchId);

    public Task<IEnumerable<TimesheetRecord>> GetTimesheetAsync(DateTimeOffset startTime, DateTimeOffset endTime, int? employeeId, int? activityId, string station = null)
        => webQuery.GetTimesheetAsync(startTime, endTime, employeeId, activityId, station);

    /// <summary>
    /// A period that starts inside the store's keep window is read locally; one reaching back
    /// before it is read from the web.
    /// </summary>
    public async Task<IEnumerable<RawTimesheetRecord>> GetRawTimesheetAsync(DateTimeOffset startTime, DateTimeOffset endTime, int? employeeId, int? activityId, string station)
    {
        if (startTime < DateTimeOffset.Now - timesheetStore.KeepWindow)
        {
            return await webQuery.GetRawTimesheetAsync(startTime, endTime, employeeId, activityId, station);
        }
        var records = await timesheetStore.GetPeriodAsync(startTime, endTime, employeeId) ?? [];
        return records
            .Where(a => activityId == null || a.ActivityId == activityId)
            .Where(a => string.IsNullOrEmpty(station) || a.StationName == station)
            .ToList();
    }

    public Task<IEnumerable<RawTimesheetRecord>> GetRawTimesheetAfterAsync(int sequenceId) => webQuery.GetRawTimesheetAfterAsync(sequenceId);

    public Task<IEnumerable<TimesheetRecord>> GetTimesheetDeletedAsync(DateTimeOffset startTime, DateTimeOffset endTime) => webQuery.GetTimesheetDeletedAsync(startTime, endTime);

    public Task<IEnumerable<TimesheetRecord>> GetPossibleMidnightClockOffMatchesAsync(DateTime workDate, int maxHours) => webQuery.GetPossibleMidnightClockOffMatchesAsync(workDate, maxHours);
}
