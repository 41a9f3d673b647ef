/*
 * Command to delete a whole piecework batch. It holds the batch object and turns into a deletion
 * event keyed by that batch's BatchId.
 */
using Yummy.Types;

namespace Yummy.Work;

public class DeletePiecemealBatchCommand : IYummyCommand
{
    public Guid Id { get; private set; }

    public PieceworkBatch Batch { get; private set; }

    public DeletePiecemealBatchCommand(Guid id, PieceworkBatch batch) {
        Id = id;
        Batch = batch;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<DeletePiecemealBatchCommand>.Create(this, orgCode, username, stationName);

    /// <summary>
    /// The event reuses the command's Id and reads Batch.BatchId, so a null Batch makes Accept
    /// throw.
    /// </summary>
    public PiecemealBatchDeletedEvent Accept() => new(Id, Batch.BatchId);
}
