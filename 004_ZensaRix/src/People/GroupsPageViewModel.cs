/*
 * Navigation view model for the Groups page; loading just asks the optional Blazor host state to
 * refresh People groups.
 */
namespace ZensaRix.People;

using ZensaRix.App;
using ZensaRix.Blazor;
using Yummy.Client.UI;

public class GroupsPageViewModel : NavigationViewModelBase, IPeoplePage, ISyncAwarePeoplePage
{
    private readonly FmsBlazorHostState? blazorHostState;
    public GroupsPageViewModel(FmsBlazorHostState? blazorHostState)
    {
        this.blazorHostState = blazorHostState;
        this.Title = "Groups";
    }

    public LocalDataRefreshScope RefreshScope => LocalDataRefreshScope.People;

    public Task LoadAsync()
    {
        this.blazorHostState?.RequestPeopleGroupsRefresh();
        return Task.CompletedTask;
    }
}
