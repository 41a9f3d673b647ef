/*
 * Protobuf-serializable event recording that an employee opened a punnet balance of one type and
 * quantity at a given moment, optionally at a location. Its layout matches the closed-balance
 * event.
 */
using ProtoBuf;
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

[ProtoBuf.ProtoContract]
public class PunnetBalanceOpenedEvent : IYummyEvent
{
    /// <summary>
    /// protobuf-net uses this constructor when it deserializes. Because EventStream is ProtoIgnore,
    /// its value comes only from this assignment.
    /// </summary>
    PunnetBalanceOpenedEvent() => EventStream = 53;

    public PunnetBalanceOpenedEvent(Guid id, int employeeId, DateTimeOffset openedAt, int punnetTypeId, int quantity,
                                    int? locationId) {

        Id = id;
        EmployeeId = employeeId;
        OpenedAt = openedAt;
        PunnetTypeId = punnetTypeId;
        Quantity = quantity;
        LocationId = locationId;
        EventStream = 53;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PunnetBalanceOpenedEvent>.Create(this, orgCode, username, stationName);

    [ProtoIgnore] public int EventStream { get; private set; }

    /// <summary>
    /// Wire identity rests on these field numbers, so changing them breaks reading events that were
    /// stored earlier.
    /// </summary>
    [ProtoMember(1)] public Guid Id { get; private set; }
    [ProtoMember(2)] public int EmployeeId { get; private set; }
    [ProtoMember(3)] public DateTimeOffset OpenedAt { get; private set; }
    [ProtoMember(4)] public int PunnetTypeId { get; private set; }
    [ProtoMember(5)] public int Quantity { get; private set; }

    [ProtoMember(7)] public int? LocationId { get; private set; }
}
