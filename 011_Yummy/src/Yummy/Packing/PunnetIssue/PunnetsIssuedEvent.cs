/*
 * Protobuf-serializable event recording that an employee was issued a quantity of one punnet type
 * at a given moment. It can also carry a location and a receipt. Envelop wraps it with org, user
 * and station details.
 */
using ProtoBuf;
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

[ProtoBuf.ProtoContract]
public class PunnetsIssuedEvent : IYummyEvent
{
    /// <summary>
    /// protobuf-net uses this constructor for deserialization. EventStream is excluded from the
    /// wire, so it gets its value only here.
    /// </summary>
    PunnetsIssuedEvent() => EventStream = 53;

    public PunnetsIssuedEvent(Guid id, int employeeId, DateTimeOffset issuedAt, int punnetTypeId, int quantity, 
                              int? locationId, string? receipt = null) {

        Id = id;
        EmployeeId = employeeId;
        IssuedAt = issuedAt;
        PunnetTypeId = punnetTypeId;
        Quantity = quantity;
        // Receipt is optional and stays null when the caller leaves it out.
        Receipt = receipt;
        LocationId = locationId;
        EventStream = 53;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PunnetsIssuedEvent>.Create(this, orgCode, username, stationName);

    [ProtoIgnore] public int EventStream { get; private set; }

    /// <summary>
    /// Each ProtoMember number is the field's wire key, so changing one makes data that was already
    /// stored read back into the wrong member or not at all.
    /// </summary>
    [ProtoMember(1)] public Guid Id { get; private set; }
    [ProtoMember(2)] public int EmployeeId { get; private set; }
    [ProtoMember(3)] public DateTimeOffset IssuedAt { get; private set; }
    [ProtoMember(4)] public int PunnetTypeId { get; private set; }
    [ProtoMember(5)] public int Quantity { get; private set; }
    [ProtoMember(6)] public string? Receipt { get; private set; }
    [ProtoMember(8)] public int? LocationId { get; private set; }
}
