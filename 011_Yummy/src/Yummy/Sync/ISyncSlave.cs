/*
 * Contract for one syncer: full, incremental and reset pulls, its status as a current value and as
 * observables, its refresh and offline limits, a title, and its last sync time.
 */
using System.Threading.Tasks;
using Yummy.Types;

namespace Yummy.Sync
{
  public interface ISyncSlave
  {
    IObservable<SyncerStatus> SyncStatusChanged { get; }
    IObservable<(ISyncSlave Syncer, SyncerStatus Status, string Reason)> SyncStatusChangedDetailed { get; }

    IObservable<Type> DataChanged { get; }
    SyncerStatus SyncroStatus { get; }
    bool RequiresPermanentConnection { get; }

    TimeSpan RefreshPeriod { get; }
    TimeSpan MaxTimeOffline { get; }

    string Title { get; }

    Task<ResultMessage> PullAll();
    Task<ResultMessage> PullChanges();
    Task<ResultMessage> HardReset();

    Task<DateTimeOffset?> GetLastSyncTime();

    Task RefreshStatus();
  }
}
