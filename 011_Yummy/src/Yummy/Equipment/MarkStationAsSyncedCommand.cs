using Yummy.Types;

namespace Yummy.Equipment;

/// <summary>
/// Tells the server that a station has uploaded its events: how many went up in this run, the app
/// version it runs and the station's time when it finished.
/// </summary>
public class MarkStationAsSyncedCommand(Guid id, int eventCount, string appVersion, DateTime syncedAt) : IYummyCommand
{
    public Guid Id => id;
    public int EventCount => eventCount;
    public string AppVersion => appVersion;
    public DateTime SyncedAt => syncedAt;

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<MarkStationAsSyncedCommand>.Create(this, orgCode, username, stationName);
    }
}
