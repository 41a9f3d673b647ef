/*
 * Work contracts: timesheet and piecework queries by date, period, employee, activity, station or
 * sequence; sources that produce work detail for a date range; and mappings that turn that detail
 * into another type. A mapping takes the same WorkDetails a source returns, so the two can be
 * chained.
 */
using Nito.Collections;
using System.Threading.Tasks;
using Yummy.Types;

namespace Yummy.Work
{
  public interface IWorkQuery
  {
    Task<IEnumerable<TimesheetActivity>> GetActivitiesAsync();

    Task<IEnumerable<int>> GetWorkersWhoClockedOnAsAsync(DateTime date, int activityId);

    Task<IEnumerable<PieceworkBatch>> GetCustomPiecemealBatchesForWeekAsync(DateTime date);

    Task<IEnumerable<PieceworkBatch>> GetCustomPieceworkBatchesForPeriodAsync(DateTime start, DateTime end);

    Task<PieceworkBatch> GetCustomPiecemealBatchAsync(Guid batchId);
    /// <summary>
    /// station defaults to null here but has no default in GetRawTimesheetAsync, so raw calls must
    /// pass it.
    /// </summary>
    Task<IEnumerable<TimesheetRecord>> GetTimesheetAsync(DateTimeOffset startTime, DateTimeOffset endTime, int? employeeId, int? activityId, string station = null);

    Task<IEnumerable<RawTimesheetRecord>> GetRawTimesheetAsync(DateTimeOffset startTime, DateTimeOffset endTime, int? employeeId, int? activityId, string station);

    Task<IEnumerable<RawTimesheetRecord>> GetRawTimesheetAfterAsync(int sequenceId);

    Task<IEnumerable<TimesheetRecord>> GetTimesheetDeletedAsync(DateTimeOffset startTime, DateTimeOffset endTime);

    Task<IEnumerable<TimesheetRecord>> GetPossibleMidnightClockOffMatchesAsync(DateTime workDate, int maxHours);
  }

  public interface IWorkSource
  {
    string Name { get; }

    /// <summary>
    /// All three collapse flags default to false, so a call with only a range asks for nothing
    /// collapsed.
    /// </summary>
    Task<IEnumerable<WorkDetails>> GetWorkDetail(IDateRange dateRange, bool collapsePeriod = false, bool collapseEmployeeId = false, bool collapseRate = false);
  }

  public interface IWorkMapping<T>
  {
    string Name { get; }

    IEnumerable<T> Map(IEnumerable<WorkDetails> work);
  }
}
