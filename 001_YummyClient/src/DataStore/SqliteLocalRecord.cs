namespace Yummy.Client.DataStore;

/// <summary>
/// One row of the Records table: an entity kept as JSON, typed by the entity type's full name and
/// keyed by a guid, an int id, or both.
/// </summary>
public partial class SqliteLocalRecord
{
    public SqliteLocalRecord() { }

    public SqliteLocalRecord(string recordType, Guid? recordGuid, int? recordId, string data)
    {
        RecordType = recordType;
        RecordGuid = recordGuid;
        RecordId = recordId;
        Data = data;
    }

    public int Id { get; set; }
    public string RecordType { get; set; } = string.Empty;
    public Guid? RecordGuid { get; set; }
    public int? RecordId { get; set; }
    public string Data { get; set; } = string.Empty;
}
