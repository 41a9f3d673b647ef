
namespace NorraRel.Farm.Contracts;

public interface IPeopleGroupsRefresh
{
    event Action? RefreshRequested;

    event Action? ResetRequested;
}
