/*
 * Produces a badge count for each requested group whose definition has a badge policy other than
 * None, finding definitions and sources in the injected catalog. Groups are counted one after
 * another in the given order. A missing source or a thrown exception becomes a zero badge with a
 * message, and the rest of the batch goes on.
 */
using System.Linq;
using NorraRel.Dashboard.Contracts;
using NorraRel.Farm.Contracts;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Services;

/// <summary>Aggregates badge counts for groups whose badge policy is not <see cref="PeopleGroupBadgePolicy.None"/>.</summary>
public sealed class PeopleGroupBadgeQuery(IPeopleGroupCatalog catalog) : IPeopleGroupBadgeQuery
{
    public async Task<IReadOnlyList<PeopleGroupBadge>> GetBadgesAsync(IReadOnlyCollection<string> groupIds, CancellationToken cancellationToken = default)
    {
        var badges = new List<PeopleGroupBadge>();
        foreach (var groupId in groupIds)
        {
            // A linear search over the definitions. An id with no definition is skipped, so the
            // result can be shorter than groupIds. A repeated id gives a repeated badge.
            var definition = catalog.Definitions.FirstOrDefault(d => d.Id == groupId);
            if (definition is null || definition.BadgePolicy == PeopleGroupBadgePolicy.None)
            {
                continue;
            }

            var source = catalog.GetSource(groupId);
            if (source is null)
            {
                badges.Add(new PeopleGroupBadge(groupId, 0, DateTimeOffset.Now, "No data source in this host."));
                continue;
            }

            // DefaultParameters counts with the definition's default parameters. Any other
            // non-None policy counts with an empty parameter set.
            var parameters = definition.BadgePolicy == PeopleGroupBadgePolicy.DefaultParameters
                ? definition.GetDefaultParameters()
                : new Dictionary<string, string>();
            try
            {
                var count = await source.CountAsync(new PeopleGroupRequest(groupId, parameters), cancellationToken);
                badges.Add(new PeopleGroupBadge(groupId, count.Count, count.ComputedAt, count.StatusMessage));
            }
            catch (Exception exception)
            {
                // Any exception, including an OperationCanceledException from the token, becomes a
                // zero badge with that exception's message and does not propagate.
                badges.Add(new PeopleGroupBadge(groupId, 0, DateTimeOffset.Now, exception.Message));
            }
        }
        return badges;
    }
}
