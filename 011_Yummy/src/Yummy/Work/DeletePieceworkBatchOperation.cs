/*
 * Operation requesting deletion of a piecework batch by its Guid. Unlike the commands here, it has
 * no Accept step and only envelopes itself.
 */
using Yummy.Types;

namespace Yummy.Work;

public class DeletePieceworkBatchOperation : IYummyOperation
{
    private Guid id;

    private Guid batchId;

    public Guid Id => id;

    public Guid BatchId => batchId;

    public DeletePieceworkBatchOperation(Guid id, Guid batchId) {
        this.id = id;
        this.batchId = batchId;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
    Envelope<DeletePieceworkBatchOperation>.Create(this, orgCode, username, stationName, aggregateId: batchId);
}
