/*
 * Implements IActiveSessionsQuery by always completing with an empty list, ignoring the
 * organisation and the cancellation token.
 */
using Talredex.Central;
using NorraRel.Dashboard.Contracts;

namespace NorraRel.Dashboard.Services;

public sealed class EmptyActiveSessionsQuery : IActiveSessionsQuery
{
    public Task<IReadOnlyList<ActiveSessionSummary>> GetActiveSessionsAsync(
        OrgSumm? organisation,
        CancellationToken cancellationToken = default)
    {
        return Task.FromResult<IReadOnlyList<ActiveSessionSummary>>(Array.Empty<ActiveSessionSummary>());
    }
}
