/*
 * Event recording that a piecework batch was added. It stores the full batch and envelopes itself
 * under that batch's id.
 */
using Yummy.Types;

namespace Yummy.Work;

public class PiecemealBatchAddedEvent : IYummyEvent
{
    private readonly Guid id;

    private readonly PieceworkBatch batch;

    /// <summary>
    /// eventStream defaults to 30 and, unlike the other batch events, can be overridden by the
    /// caller.
    /// </summary>
    public PiecemealBatchAddedEvent(Guid id, PieceworkBatch batch, int eventStream = 30) {
        this.id = id;
        this.batch = batch;
        this.EventStream = eventStream;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PiecemealBatchAddedEvent>.Create(this, orgCode, username, stationName, aggregateId: batch.BatchId);

    public Guid Id => id;

    public PieceworkBatch Batch => batch;

    public int EventStream { get; private set; }
}
