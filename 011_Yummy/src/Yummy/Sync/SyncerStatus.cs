namespace Yummy.Sync
{
  /// <summary>
  /// Explicit values keep stored or compared statuses stable. The names after the first of each
  /// value are the other names the clients use for the same state.
  /// </summary>
  public enum SyncerStatus
  {
    UpToDate = 0,
    NeedToSync = 1,
    Syncing = 2,
    MustSync = 3,
    Unauthorized = 4,
    Bad = 5,

    OK = UpToDate, Ok = UpToDate, Online = UpToDate, Live = UpToDate, Updated = UpToDate, Idle = UpToDate,
    OutOfDate = NeedToSync, Old = NeedToSync, NeedsSyncing = NeedToSync,
    Busy = Syncing, Loading = Syncing, PullingData = Syncing,
    Never = MustSync, NeedFirstUpdate = MustSync, NotInitializedYet = MustSync, NotStarted = MustSync, Unknown = MustSync,
    AuthRequired = Unauthorized,
    Error = Bad, Errored = Bad, Disconnected = Bad, Offline = Bad, InvalidConnection = Bad, Disabled = Bad,
  }
}
