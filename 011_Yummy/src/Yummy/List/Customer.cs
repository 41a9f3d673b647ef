using ProtoBuf;

namespace Yummy.List;

/// <summary>
/// A buyer of produce, with postal and delivery addresses and default sale terms.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record Customer(
    [property: ProtoMember(1)] int? CustomerId,
    [property: ProtoMember(2)] string Name,
    [property: ProtoMember(3)] int? DefaultSaleTypeId,
    [property: ProtoMember(4)] bool IsActive,
    [property: ProtoMember(5)] string VendorNumber,
    [property: ProtoMember(6)] string ContactPerson,
    [property: ProtoMember(7)] string AddrPostalLocation,
    [property: ProtoMember(8)] string AddrPostalStreet,
    [property: ProtoMember(9)] string AddrPostalSuburb,
    [property: ProtoMember(10)] string AddrPostalState,
    [property: ProtoMember(11)] decimal? AddrPostalPostcode,
    [property: ProtoMember(12)] string AddrDeliveryLocation,
    [property: ProtoMember(13)] string AddrDeliveryStreet,
    [property: ProtoMember(14)] string AddrDeliverySuburb,
    [property: ProtoMember(15)] string AddrDeliveryState,
    [property: ProtoMember(16)] decimal? AddrDeliveryPostcode,
    [property: ProtoMember(17)] string Phone,
    [property: ProtoMember(18)] string Fax,
    [property: ProtoMember(19)] string Mobile,
    [property: ProtoMember(20)] string Email,
    [property: ProtoMember(21)] string EmailCC,
    [property: ProtoMember(22)] string EmailBCC,
    [property: ProtoMember(23)] string WebAddress,
    [property: ProtoMember(24)] decimal? DefaultDiscountPercent,
    [property: ProtoMember(25)] decimal? DefaultDiscountPerTray,
    [property: ProtoMember(26)] int? TradingNameTemplate,
    [property: ProtoMember(27)] bool? IsBYM,
    [property: ProtoMember(28)] bool? SoldThroughBYM);
