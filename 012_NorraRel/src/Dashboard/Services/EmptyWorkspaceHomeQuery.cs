/*
 * Implements IWorkspaceHomeQuery by returning an already completed empty snapshot for the
 * machine's local date, with no regard to organisation or cancellation.
 */
using Talredex.Central;
using NorraRel.Dashboard.Contracts;

namespace NorraRel.Dashboard.Services;

public sealed class EmptyWorkspaceHomeQuery : IWorkspaceHomeQuery
{
    public Task<WorkspaceHomeSnapshot> GetTodayAsync(
        OrgSumm? organisation,
        CancellationToken cancellationToken = default)
    {
        WorkspaceHomeSnapshot snapshot = WorkspaceHomeSnapshotFactory.CreateEmpty(
            DateOnly.FromDateTime(DateTime.Today),
            null);

        return Task.FromResult(snapshot);
    }
}
