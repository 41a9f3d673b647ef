/*
 * Navigation view model for the Employment page; loading only asks the shared Blazor host state,
 * when one was given, to refresh People groups.
 */
namespace ZensaRix.People;

using ZensaRix.App;
using ZensaRix.Blazor;
using Yummy.Client.UI;

public sealed class EmploymentPageViewModel : NavigationViewModelBase, IPeoplePage, ISyncAwarePeoplePage
{
    private readonly FmsBlazorHostState? blazorHostState;

    public EmploymentPageViewModel(FmsBlazorHostState? blazorHostState)
    {
        this.blazorHostState = blazorHostState;
        this.Title = "Employment";
    }

    public LocalDataRefreshScope RefreshScope => LocalDataRefreshScope.People;

    public Task LoadAsync()
    {
        this.blazorHostState?.RequestPeopleGroupsRefresh();
        return Task.CompletedTask;
    }
}
