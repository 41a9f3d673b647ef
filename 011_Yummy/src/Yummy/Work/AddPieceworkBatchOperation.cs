/*
 * Carries a local piecework batch under an id and wraps it in an envelope; it produces no event,
 * only the envelope, which also receives the batch id.
 */
using Yummy.Types;

namespace Yummy.Work;

public class AddPieceworkBatchOperation : IYummyOperation
{
    private readonly Guid id;
    private readonly PieceworkLocalBatch note;
    public Guid Id => id;
    public PieceworkLocalBatch Note => note;

    public AddPieceworkBatchOperation(Guid id, PieceworkLocalBatch note)
    {
        this.id = id;
        this.note = note;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<AddPieceworkBatchOperation>.Create(this, orgCode, username, stationName, note.BatchId);
    }
}
