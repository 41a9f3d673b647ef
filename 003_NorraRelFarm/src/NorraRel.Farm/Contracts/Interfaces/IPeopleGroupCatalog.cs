
namespace NorraRel.Farm.Contracts;

public interface IPeopleGroupCatalog
{
    IReadOnlyList<PeopleGroupDefinition> Definitions { get; }

    IPeopleGroupSource? GetSource(string groupId);
}
