/*
 * Operation recording that the batch with BatchGuid received the integer NewBatchId. Envelop wraps
 * it with organisation, user and station details and, unlike the batch events, passes no batch
 * Guid to Envelope.Create.
 */
namespace Yummy.Packing;

using Yummy.Types;

public class BatchNumberGotIdOperation : IYummyOperation
{
    private readonly Guid id;
    private readonly Guid batchGuid;
    private readonly int newBatchId;

    public BatchNumberGotIdOperation(Guid id, Guid batchGuid, int newBatchId)
    {
        this.id = id;
        this.batchGuid = batchGuid;
        this.newBatchId = newBatchId;
    }

    public Guid Id => id;

    public Guid BatchGuid => batchGuid;

    public int NewBatchId => newBatchId;

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<BatchNumberGotIdOperation>.Create(this, orgCode, username, stationName);
    }
}
