namespace Yummy.Sync
{
  /// <summary>
  /// Explicit values keep stored or compared statuses stable.
  /// </summary>
  public enum SyncerStatus
  {
    UpToDate = 0,
    NeedToSync = 1,
    Syncing = 2,
    MustSync = 3,
    Unauthorized = 4,
  }
}
