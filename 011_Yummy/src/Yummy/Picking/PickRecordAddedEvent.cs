/*
 * Event that captures one pick: its time, an optional cage, the scanned containers, the station,
 * and optional gross and cage weights. Properties have private setters, so after construction only
 * FixTime can change anything, and it changes only the pick time. Envelop also passes the event's
 * Id to Envelope.Create.
 */
using Yummy.Agronomy;
using Yummy.Types;

namespace Yummy.Picking;

public class PickRecordAddedEvent : IYummyEvent
{
    public PickRecordAddedEvent(
        Guid id,
        DateTimeOffset pickedAt,
        int? cage,
        IEnumerable<ScannedPickRecord> containers,
        string stationName,
        double? grossWeight,
        double? cageWeight,
        int eventStream = 40)
    {
        this.Id = id;
        this.PickedAt = pickedAt;
        this.Cage = cage;
        this.Containers = containers;
        this.StationName = stationName;
        this.GrossWeight = grossWeight;
        this.CageWeight = cageWeight;
        this.EventStream = 40;
    }

    public Guid Id { get; private set; }

    public DateTimeOffset PickedAt { get; private set; }

    public int? Cage { get; private set; }

    /// <summary>
    /// Containers is stored as given and not copied, so a lazy sequence is enumerated again on each
    /// read.
    /// </summary>
    public IEnumerable<ScannedPickRecord> Containers { get; private set; }

    public string StationName { get; private set; }

    public double? GrossWeight { get; private set; }

    public double? CageWeight { get; private set; }

    public int EventStream { get; private set; }

    public void FixTime(DateTimeOffset newPickedAt)
    {
        PickedAt = newPickedAt;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<PickRecordAddedEvent>.Create(this, orgCode, username, stationName, this.Id);
}
