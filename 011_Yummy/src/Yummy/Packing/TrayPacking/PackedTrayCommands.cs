using Yummy.Types;

namespace Yummy.Packing.TrayPacking;

/// <summary>
/// Deletes the trays of one punnet type that were scanned at the given moment.
/// </summary>
public class DeletePackedTraysCommand(Guid id, DateTime packedAt, int punnetTypeId) : IYummyCommand
{
    public Guid Id { get; } = id;
    public DateTime PackedAt { get; } = packedAt;
    public int PunnetTypeId { get; } = punnetTypeId;

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<DeletePackedTraysCommand>.Create(this, orgCode, username, stationName);
}

/// <summary>
/// Changes the punnet type of the trays of one type that were scanned at the given moment.
/// </summary>
public class SwapPackedTrayTypeCommand(Guid id, int fromPunnetTypeId, int toPunnetTypeId, DateTime packedAt) : IYummyCommand
{
    public Guid Id { get; } = id;
    public int FromPunnetTypeId { get; } = fromPunnetTypeId;
    public int ToPunnetTypeId { get; } = toPunnetTypeId;
    public DateTime PackedAt { get; } = packedAt;

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<SwapPackedTrayTypeCommand>.Create(this, orgCode, username, stationName);
}
