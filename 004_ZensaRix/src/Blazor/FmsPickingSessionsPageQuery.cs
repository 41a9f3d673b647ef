using NorraRel.Farm.Contracts;
using Talredex.Central;
using Yummy.Client.Performance;
using Yummy.Picking;

namespace ZensaRix.Blazor;

/// <summary>
/// The Picking sessions tab, read through the loaded farm's picking session web query (as the
/// Performance screens read it): the sessions of each work date in the range, and a session's
/// pickers with their performance.
/// </summary>
public sealed class FmsPickingSessionsPageQuery(FmsBlazorHostState hostState) : IPickingSessionsPageQuery
{
    /// <summary>
    /// No sessions when no farm is loaded; a failed read of any day throws its message, which the
    /// page shows.
    /// </summary>
    public async Task<IReadOnlyList<PickSession>> GetSessionsAsync(OrgSumm organisation, DateOnly startDate, DateOnly endDate, CancellationToken cancellationToken = default)
    {
        if (hostState.Runtime.ApiClient is not { } apiClient) return [];
        var query = new PickSessionWebQuery(apiClient);
        var sessions = new List<PickSession>();
        for (var day = startDate; day <= endDate; day = day.AddDays(1))
        {
            cancellationToken.ThrowIfCancellationRequested();
            var result = await query.GetSessionsAsync(day.ToDateTime(TimeOnly.MinValue));
            if (!result.Success) throw new InvalidOperationException(result.Message);
            sessions.AddRange(result.Result!.OfType<PickSession>());
        }
        return sessions;
    }

    /// <summary>
    /// Each picker is given its session, as the Performance screens do, so its events can be
    /// read against the session's units.
    /// </summary>
    public async Task<IReadOnlyList<PerfPicker>> GetPickerPerformanceAsync(OrgSumm organisation, PickSession session, CancellationToken cancellationToken = default)
    {
        if (hostState.Runtime.ApiClient is not { } apiClient) return [];
        var result = await new PickSessionWebQuery(apiClient).GetSessionDataAsync(session.GetVars());
        if (!result.Success) throw new InvalidOperationException(result.Message);
        var pickers = result.Result!.OfType<PerfPicker>().ToList();
        foreach (var picker in pickers) picker.SetSession(session);
        return pickers;
    }
}
