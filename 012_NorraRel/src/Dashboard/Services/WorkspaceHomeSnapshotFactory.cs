/*
 * Builds a workspace home snapshot for one work date from contractor-level session rows. Rows are
 * grouped into sessions by a composite key. Each session's contractors are merged and ranked by
 * worker count. Sessions are then sorted by start time, location and activity. CreateEmpty returns
 * the same shape with a zero count and no sessions.
 */
using NorraRel.Dashboard.Contracts;

namespace NorraRel.Dashboard.Services;

public static class WorkspaceHomeSnapshotFactory
{
    public static WorkspaceHomeSnapshot CreateEmpty(DateOnly workDate, string? statusMessage = null)
    {
        return new WorkspaceHomeSnapshot(
            workDate,
            0,
            null,
            Array.Empty<WorkspaceHomeSessionItem>(),
            statusMessage);
    }

    public static WorkspaceHomeSnapshot CreateFromContractorSessions(
        DateOnly workDate,
        IEnumerable<Talredex.Work.ContractorSessionSummary> sessions,
        string? statusMessage = null)
    {
        // Record equality on the key means rows merge only when session id, date, title, division,
        // location, activity and pay calculator all match. Two null session ids count as equal.
        var sessionItems = sessions
            .GroupBy(CreateSessionKey)
            .Select(group =>
            {
                // Fields outside the key, such as the names and the description, are taken from
                // the group's first row.
                var first = group.First();
                // Contractors merge on id, name and employer together, so one id that appears
                // under two names stays as two entries. Ties in worker count fall back to
                // case-insensitive name order.
                var contractors = group
                    .GroupBy(item => new { item.ContractorId, item.ContractorName, item.EmployerId })
                    .Select(contractorGroup => new WorkspaceHomeContractorBreakdown(
                        contractorGroup.Key.ContractorId,
                        contractorGroup.Key.ContractorName,
                        contractorGroup.Key.EmployerId,
                        contractorGroup.Sum(item => item.WorkerCount)))
                    .OrderByDescending(item => item.WorkerCount)
                    .ThenBy(item => item.ContractorName, StringComparer.OrdinalIgnoreCase)
                    .ToArray();

                // Example: rows A with 3 workers from 07:00 to 11:00, A with 2 from 09:00 to
                // 15:00, and B with 4 from 08:00 to 12:00 give contractors A=5 and B=4. The
                // session then has 9 workers, starts at 07:00 and finishes at 15:00.
                return new WorkspaceHomeSessionItem(
                    first.SessionId,
                    first.SessionTitle,
                    first.ActivityName,
                    first.SessionDescription,
                    first.DivisionCode,
                    first.DivisionName,
                    first.LocationId,
                    first.LocationName,
                    contractors.Sum(item => item.WorkerCount),
                    group.Min(item => item.StartTime),
                    group.Max(item => item.FinishTime),
                    group.Any(item => item.IsOngoing),
                    first.PayCalculator,
                    contractors);
            })
            .OrderBy(item => item.StartTime)
            .ThenBy(item => item.LocationName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(item => item.ActivityName, StringComparer.OrdinalIgnoreCase)
            .ToArray();

        // The count is the number of merged sessions, not input rows.
        return new WorkspaceHomeSnapshot(workDate, sessionItems.Length, null, sessionItems, statusMessage);
    }

    private static WorkspaceHomeSessionKey CreateSessionKey(Talredex.Work.ContractorSessionSummary session)
    {
        return new WorkspaceHomeSessionKey(
            session.SessionId,
            session.WorkDate,
            session.SessionTitle,
            session.DivisionCode,
            session.LocationId,
            session.ActivityId,
            session.PayCalculator);
    }

    /// <summary>
    /// WorkDate stays a DateTime, so two dates that differ only in time of day form separate
    /// sessions.
    /// </summary>
    private sealed record WorkspaceHomeSessionKey(
        int? SessionId,
        DateTime WorkDate,
        string SessionTitle,
        string DivisionCode,
        int LocationId,
        int ActivityId,
        string PayCalculator);
}
