/*
 * Command to edit a piecework batch. Accepting it produces an edited event that carries only the
 * batch id, not the batch contents.
 */
using Yummy.Types;

namespace Yummy.Work;

public class EditPiecemealBatchCommand : IYummyCommand
{
    public Guid Id { get; private set; }

    public PieceworkBatch Batch { get; private set; }

    public EditPiecemealBatchCommand(Guid id, PieceworkBatch batch) {
        Id = id;
        Batch = batch;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<EditPiecemealBatchCommand>.Create(this, orgCode, username, stationName);

    /// <summary>
    /// The event Id equals the command Id, and a null Batch makes Accept throw.
    /// </summary>
    public PiecemealBatchEditedEvent Accept() => new(Id, Batch.BatchId);
}
