using NorraRel.Dashboard.Contracts;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Contracts;

public interface IPeopleGroupBadgeQuery
{
    Task<IReadOnlyList<PeopleGroupBadge>> GetBadgesAsync(IReadOnlyCollection<string> groupIds, CancellationToken cancellationToken = default);
}
