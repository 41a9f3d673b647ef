using Yummy.Client.UI;
using ZensaRix.App;

namespace ZensaRix.People;

/// <summary>
/// One tab of the people screen; the screen loads the tab when it is opened or refreshed.
/// </summary>
public interface IPeoplePage : INavigationAware
{
    Task LoadAsync();
}

/// <summary>
/// A people tab whose data comes from the local store: opening it first syncs that scope when the
/// local data is marked stale.
/// </summary>
public interface ISyncAwarePeoplePage
{
    LocalDataRefreshScope RefreshScope { get; }
}
