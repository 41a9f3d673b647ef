/*
 * Implements IPeopleGroupBadgeQuery on top of the farm's API client, which is read from
 * FmsBlazorHostState on each call. When no farm client is loaded or the request throws, it returns
 * one zero-count badge per requested id with a status message, so callers receive a list in place
 * of an exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorraRel.Farm.Contracts;
using Yummy.Client;
using Yummy.Employees.Groups;
using Yummy.Logging;

namespace ZensaRix.Blazor;

/// <summary>
/// Batches group counts through <c>GET /people/groups/counts?ids=</c> — one round trip
/// for all requested groups.
/// </summary>
public sealed class FmsWebGroupBadgeQuery : IPeopleGroupBadgeQuery
{
    private readonly FmsBlazorHostState hostState;
    private readonly ILoggerFacade logger;

    public FmsWebGroupBadgeQuery(FmsBlazorHostState hostState, ILoggerFacade logger)
    {
        this.hostState = hostState;
        this.logger = logger;
    }

    public async Task<IReadOnlyList<PeopleGroupBadge>> GetBadgesAsync(IReadOnlyCollection<string> groupIds, CancellationToken cancellationToken = default)
    {
        // An empty id collection returns an empty list without any request.
        if (groupIds.Count == 0) return [];
        var client = hostState.Runtime.ApiClient;
        if (client is null) return groupIds.Select(id => new PeopleGroupBadge(id, 0, System.DateTimeOffset.Now, "No farm is loaded.")).ToList();

        try
        {
            var badges = await client.GetSystemTextJsonAsync<List<PeopleGroupBadge>>(
                $"people/groups/counts?ids={string.Join(",", groupIds)}", 30);
            // A null response body yields an empty list, unlike the failure paths, which return
            // one badge per id.
            return badges ?? new List<PeopleGroupBadge>();
        }
        catch (System.Exception ex)
        {
            logger.Error(ex);
            return groupIds.Select(id => new PeopleGroupBadge(id, 0, System.DateTimeOffset.Now, "The counts could not reach the server.")).ToList();
        }
    }
}
