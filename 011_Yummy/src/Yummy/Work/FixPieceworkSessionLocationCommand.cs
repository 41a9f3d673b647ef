/*
 * Command and matching event for setting the location of a piece session by integer ids. Accept
 * copies the fields across unchanged.
 */
using Yummy.Types;

namespace Yummy.Work;

/// <summary>
/// EventStream defaults to 30, the value every event in these files uses.
/// </summary>
public record PieceSessionLocationFixedEvent(Guid Id, int SessionId, int LocationId, int EventStream = 30) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PieceSessionLocationFixedEvent>.Create(this, orgCode, username, stationName);
}

public record FixPieceSessionLocationCommand(Guid Id, int SessionId, int LocationId) : IYummyCommand
{
    /// <summary>
    /// Unlike the piece record deletion command, this reuses the command's Id for the event, so
    /// both share one identity.
    /// </summary>
    public PieceSessionLocationFixedEvent Accept() => new(Id, SessionId, LocationId);

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<FixPieceSessionLocationCommand>.Create(this, orgCode, username, stationName);
}
