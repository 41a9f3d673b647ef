/*
 * Command to delete one custom record from a batch. Accepting it yields a deletion event with the
 * same Id, the batch id and the full record.
 */
using Yummy.Types;

namespace Yummy.Work;

public class DeletePiecemealRecordCommand : IYummyCommand
{
    public Guid Id { get; private set; }

    public Guid BatchId { get; private set; }

    public CustomPieceworkRecord Record { get; private set; }

    public DeletePiecemealRecordCommand(Guid id, Guid batchId, CustomPieceworkRecord record) {
        Id = id;
        BatchId = batchId;
        Record = record;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<DeletePiecemealRecordCommand>.Create(this, orgCode, username, stationName);

    /// <summary>
    /// Id, BatchId and Record pass straight through, with no check that Record belongs to BatchId.
    /// </summary>
    public PiecemealRecordDeletedEvent Accept() => new(Id, BatchId, Record);
}
