/*
 * Declares timesheet queries: a factory returns a per-organisation host query wrapped in Result so
 * creation can fail, and a separate query returns a snapshot in Result.
 */
using System.Threading.Tasks;
using Talredex.Central;

namespace Talredex.Work.Timesheets;

public interface IWorkTimesheetHostQuery
{
    Task<WorkTimesheetHostResult> GetTimesheetsAsync(
        WorkTimesheetHostRequest request);
}

public interface IWorkTimesheetHostQueryFactory
{
    Result<IWorkTimesheetHostQuery> Create(TalredexOrganisation organisation);
}

public interface IWorkTimesheetQuery
{
    Task<Result<WorkTimesheetSnapshot>> GetTimesheetsAsync(
        WorkTimesheetRequest request);
}
