/*
 * Holds group definitions and a lookup from group id to data source, both fixed at construction.
 * The definitions are copied into a list.
 */
using System.Linq;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

public sealed class PeopleGroupCatalog : IPeopleGroupCatalog
{
    private readonly IReadOnlyList<PeopleGroupDefinition> definitions;
    private readonly Dictionary<string, IPeopleGroupSource> sources;

    public PeopleGroupCatalog(IEnumerable<PeopleGroupDefinition> definitions, IEnumerable<IPeopleGroupSource> sources)
    {
        this.definitions = definitions.ToList();
        this.sources = new Dictionary<string, IPeopleGroupSource>();
        foreach (var source in sources)
        {
            // Indexer assignment lets a later source with the same GroupId replace an earlier one
            // without throwing. Keys compare ordinally and case-sensitively.
            this.sources[source.GroupId] = source;
        }
    }

    public IReadOnlyList<PeopleGroupDefinition> Definitions => definitions;

    /// <summary>
    /// Returns null when no source is registered for the id.
    /// </summary>
    public IPeopleGroupSource? GetSource(string groupId) => sources.TryGetValue(groupId, out var source) ? source : null;
}
