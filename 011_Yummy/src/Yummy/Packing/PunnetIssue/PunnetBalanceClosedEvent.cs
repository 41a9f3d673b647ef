/*
 * Protobuf-serializable event recording that an employee closed a punnet balance of one type and
 * quantity at a given moment, optionally at a location. Envelop wraps it for sending.
 */
using ProtoBuf;
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

[ProtoBuf.ProtoContract]
public class PunnetBalanceClosedEvent : IYummyEvent
{
    /// <summary>
    /// Parameterless constructor used by protobuf-net when deserializing. EventStream is marked
    /// ProtoIgnore and so is never read back from the wire, which is why it has to be set here.
    /// </summary>
    PunnetBalanceClosedEvent() => EventStream = 53;

    public PunnetBalanceClosedEvent(Guid id, int employeeId, DateTimeOffset closedAt, int punnetTypeId, int quantity,
                                    int? locationId) {

        Id = id;
        EmployeeId = employeeId;
        ClosedAt = closedAt;
        PunnetTypeId = punnetTypeId;
        Quantity = quantity;
        LocationId = locationId;
        EventStream = 53;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PunnetBalanceClosedEvent>.Create(this, orgCode, username, stationName);

    [ProtoIgnore] public int EventStream { get; private set; }

    /// <summary>
    /// ProtoMember numbers identify the fields on the wire, so renumbering them stops data that was
    /// already serialized from reading back correctly.
    /// </summary>
    [ProtoMember(1)] public Guid Id { get; private set; }
    [ProtoMember(2)] public int EmployeeId { get; private set; }
    [ProtoMember(3)] public DateTimeOffset ClosedAt { get; private set; }
    [ProtoMember(4)] public int PunnetTypeId { get; private set; }
    [ProtoMember(5)] public int Quantity { get; private set; }

    [ProtoMember(7)] public int? LocationId { get; private set; }
}
