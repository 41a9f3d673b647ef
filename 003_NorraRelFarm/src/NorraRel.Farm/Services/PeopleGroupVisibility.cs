/*
 * Keeps only the definitions whose IsVisible accepts the given context, in their original order,
 * copied into a new array. The work is synchronous, the result comes back as a finished task, and
 * the token is unused.
 */
using System.Linq;
using NorraRel.Dashboard.Contracts;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

public sealed class PeopleGroupVisibility : IPeopleGroupVisibility
{
    public Task<IReadOnlyList<PeopleGroupDefinition>> GetVisibleAsync(
        IReadOnlyList<PeopleGroupDefinition> definitions,
        NorraRelContext context,
        CancellationToken cancellationToken = default) =>
        Task.FromResult<IReadOnlyList<PeopleGroupDefinition>>(
            definitions.Where(definition => definition.IsVisible(context)).ToArray());
}
