using System.Threading.Tasks;
using Yummy.Types;

namespace Yummy.Sync
{
  /// <summary>
  /// Coordinates a set of syncers and reports a combined status and data-change stream.
  /// </summary>
  public interface ISyncMaster : IDisposable
  {
    IEnumerable<ISyncSlave> Syncers { get; }
    Task<ResultMessage> PullAll();
    Task<ResultMessage> PullChanges();
    Task<ResultMessage> HardReset();

    Task KeepSyncersUpdated();

    Task StopSyncer();

    IObservable<SyncerStatus> SyncStatusChanged { get; }

    /// <summary>
    /// Includes the syncer the state change happened on, and some string detail about the cause ("the reason")
    /// </summary>
    IObservable<(ISyncSlave Syncer, SyncerStatus Status, string Reason)> SyncStatusChangedDetailed { get; }

    /// <summary>
    /// Emits the type of data that changed, so listeners can refresh only what they show.
    /// </summary>
    IObservable<Type> DataChanged { get; }

    SyncerStatus SyncStatus { get; }

    bool IsDisposed { get; }
  }
}
