using ProtoBuf;
using Yummy.Types;

namespace Yummy.Sales;

/// <summary>
/// A pallet was put on a sale; GrowerSaleId is the sale's number.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record PalletAddedToSaleEvent(
    [property: ProtoMember(1)] Guid Id,
    [property: ProtoMember(2)] Guid PalletGuid,
    [property: ProtoMember(3)] Guid SaleGuid,
    [property: ProtoMember(4)] int? GrowerSaleId,
    [property: ProtoMember(5)] int EventStream = YummyEventStreams.Sales) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PalletAddedToSaleEvent>.Create(this, orgCode, username, stationName, PalletGuid);
}

/// <summary>
/// A pallet was taken off a sale.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record PalletRemovedFromSaleEvent(
    [property: ProtoMember(1)] Guid Id,
    [property: ProtoMember(2)] Guid PalletGuid,
    [property: ProtoMember(3)] Guid SaleGuid,
    [property: ProtoMember(4)] int EventStream = YummyEventStreams.Sales) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PalletRemovedFromSaleEvent>.Create(this, orgCode, username, stationName, PalletGuid);
}
