using Talredex.Central;

namespace NorraRel.Dashboard.Contracts;

/// <summary>
/// Today's sessions and totals for the workspace home.
/// </summary>
public interface IWorkspaceHomeQuery
{
    Task<WorkspaceHomeSnapshot> GetTodayAsync(
        OrgSumm? organisation,
        CancellationToken cancellationToken = default);
}
