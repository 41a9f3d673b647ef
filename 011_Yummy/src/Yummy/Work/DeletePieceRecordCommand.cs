/*
 * Pairs a command asking to delete one piece record within a session with the event it yields when
 * accepted. Both wrap themselves in an envelope tagged with organization, user and station.
 */
using Yummy.Types;

namespace Yummy.Work;

public record PieceRecordDeletedEvent(Guid Id, Guid RecordGuid, Guid SessionGuid, int EventStream = 30) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PieceRecordDeletedEvent>.Create(this, orgCode, username, stationName);
}

public record DeletePieceRecordCommand(Guid Id, Guid RecordGuid, Guid SessionGuid) : IYummyCommand
{
    /// <summary>
    /// Accept mints a fresh Guid for the event instead of reusing the command's Id, so the command
    /// and its event carry different identities.
    /// </summary>
    public PieceRecordDeletedEvent Accept() => new(Guid.NewGuid(), RecordGuid, SessionGuid);

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<DeletePieceRecordCommand>.Create(this, orgCode, username, stationName);
}
