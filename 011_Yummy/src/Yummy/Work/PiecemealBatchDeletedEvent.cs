/*
 * Event produced when a batch deletion command is accepted. It keeps the command's id and the
 * deleted batch's id.
 */
using Yummy.Types;

namespace Yummy.Work;

public class PiecemealBatchDeletedEvent : IYummyEvent
{
    private readonly Guid id;

    private readonly Guid batchId;

    public PiecemealBatchDeletedEvent(Guid id, Guid batchId) {
        this.id = id;
        this.batchId = batchId;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PiecemealBatchDeletedEvent>.Create(this, orgCode, username, stationName);

    public Guid Id => id;

    public Guid BatchId => batchId;

    /// <summary>
    /// Fixed at 30, the same stream as the other events here.
    /// </summary>
    public int EventStream => 30;
}
