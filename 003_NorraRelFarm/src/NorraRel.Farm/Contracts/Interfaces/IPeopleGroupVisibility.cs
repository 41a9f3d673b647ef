using NorraRel.Dashboard.Contracts;

namespace NorraRel.Farm.Contracts;

public interface IPeopleGroupVisibility
{
    Task<IReadOnlyList<PeopleGroupDefinition>> GetVisibleAsync(IReadOnlyList<PeopleGroupDefinition> definitions, NorraRelContext context, CancellationToken cancellationToken = default);
}
