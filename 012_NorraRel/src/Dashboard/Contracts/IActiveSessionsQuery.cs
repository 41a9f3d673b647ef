using Talredex.Central;

namespace NorraRel.Dashboard.Contracts;

/// <summary>
/// Sessions running now, for the given organisation or, with none, for all the host makes available.
/// </summary>
public interface IActiveSessionsQuery
{
    Task<IReadOnlyList<ActiveSessionSummary>> GetActiveSessionsAsync(
        OrgSumm? organisation,
        CancellationToken cancellationToken = default);
}
