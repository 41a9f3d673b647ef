/*
 * Drops every event subscription without storing the handler, so neither event can reach a
 * subscriber.
 */
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

public sealed class NoOpPeopleGroupsRefresh : IPeopleGroupsRefresh
{
    public event Action? RefreshRequested
    {
        add { }
        remove { }
    }

    public event Action? ResetRequested
    {
        add { }
        remove { }
    }
}
