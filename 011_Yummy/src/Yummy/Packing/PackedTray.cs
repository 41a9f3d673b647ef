using ProtoBuf;

namespace Yummy.Packing;

/// <summary>
/// A packed tray as scanned at a packing station: who packed which punnet type of which cultivar
/// and grade, and the pallet it went onto.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record PackedTray(
    [property: ProtoMember(1)] Guid PackingTrayId,
    [property: ProtoMember(2)] int EmployeeId,
    [property: ProtoMember(3)] DateTime PackedAt,
    [property: ProtoMember(4)] string StationName,
    [property: ProtoMember(5)] int PunnetTypeId,
    [property: ProtoMember(6)] int? SequenceNumber,
    [property: ProtoMember(7)] Guid CultivarId,
    [property: ProtoMember(8)] int GradingId,
    [property: ProtoMember(9)] int? PayslipId,
    [property: ProtoMember(10)] Guid? SequenceId,
    [property: ProtoMember(11)] int? CentralPalletNumber,
    [property: ProtoMember(12)] int? LocationId);

/// <summary>
/// A packed tray with the names of its punnet type, cultivar and grade, and its label barcode.
/// </summary>
public record PackedTrayVM(
    Guid PackingTrayId,
    int EmployeeId,
    DateTime PackedAt,
    string StationName,
    int PunnetTypeId,
    int? SequenceNumber,
    Guid CultivarId,
    int GradingId,
    int? PayslipId,
    Guid? SequenceId,
    int? CentralPalletNumber,
    string? PunnetDescription,
    string? CultivarDescription,
    string? SizeDescription,
    string? Barcode,
    int? LocationId);
