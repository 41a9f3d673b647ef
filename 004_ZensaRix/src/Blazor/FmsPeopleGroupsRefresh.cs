using System;
using NorraRel.Farm.Contracts;

namespace ZensaRix.Blazor;

/// <summary>
/// The People pages' refresh signal in the desktop host: a refresh that the WPF side asks of the
/// host state (RequestPeopleGroupsRefresh) reaches the Blazor groups as RefreshRequested, and the
/// reset when a farm is closed (ClearFarm) as ResetRequested.
/// </summary>
public sealed class FmsPeopleGroupsRefresh : IPeopleGroupsRefresh
{
    private readonly FmsBlazorHostState hostState;

    public FmsPeopleGroupsRefresh(FmsBlazorHostState hostState)
    {
        this.hostState = hostState ?? throw new ArgumentNullException(nameof(hostState));
    }

    public event Action? RefreshRequested
    {
        add => hostState.PeopleGroupsRefreshRequested += value;
        remove => hostState.PeopleGroupsRefreshRequested -= value;
    }

    public event Action? ResetRequested
    {
        add => hostState.PeopleWorkspaceResetRequested += value;
        remove => hostState.PeopleWorkspaceResetRequested -= value;
    }
}
