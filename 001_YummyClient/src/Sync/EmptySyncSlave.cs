using System.Reactive.Linq;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Client.Sync;

/// <summary>
/// The syncer of a kind that has nothing to pull (its data arrives only through local events): every
/// pull succeeds at once and it is always up to date.
/// </summary>
public class EmptySyncSlave : ISyncSlave
{
    public IObservable<SyncerStatus> SyncStatusChanged => Observable.Never<SyncerStatus>();
    public IObservable<(ISyncSlave Syncer, SyncerStatus Status, string Reason)> SyncStatusChangedDetailed => Observable.Never<(ISyncSlave, SyncerStatus, string)>();
    public IObservable<Type> DataChanged => Observable.Never<Type>();
    public SyncerStatus SyncroStatus => SyncerStatus.UpToDate;
    public bool RequiresPermanentConnection => false;
    public TimeSpan RefreshPeriod => TimeSpan.MaxValue;
    public TimeSpan MaxTimeOffline => TimeSpan.MaxValue;
    public string Title => "Nothing to sync";

    public Task<ResultMessage> PullAll() => Task.FromResult(ResultMessage.EmptySuccess);
    public Task<ResultMessage> PullChanges() => Task.FromResult(ResultMessage.EmptySuccess);
    public Task<ResultMessage> HardReset() => Task.FromResult(ResultMessage.EmptySuccess);
    public Task<DateTimeOffset?> GetLastSyncTime() => Task.FromResult<DateTimeOffset?>(null);
    public Task RefreshStatus() => Task.CompletedTask;
}
