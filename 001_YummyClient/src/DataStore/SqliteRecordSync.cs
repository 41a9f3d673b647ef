namespace Yummy.Client.DataStore;

/// <summary>
/// One row of the Syncs table: the last sync time of a record type (or a store's entry name) and
/// the server version it was synced to, if any.
/// </summary>
public class SqliteRecordSync
{
    private SqliteRecordSync() { }

    public SqliteRecordSync(string recordType, DateTimeOffset syncTime, long? version = null)
    {
        RecordType = recordType;
        SyncTime = syncTime;
        Version = version;
    }

    public int Id { get; set; }
    public string RecordType { get; set; } = string.Empty;
    public DateTimeOffset SyncTime { get; set; }
    public long? Version { get; set; }
}
