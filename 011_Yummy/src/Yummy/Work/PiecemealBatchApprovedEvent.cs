/*
 * Event recording that a piecework batch was approved, holding only the event id and the batch id.
 */
using Yummy.Types;

namespace Yummy.Work;

public class PiecemealBatchApprovedEvent : IYummyEvent
{
    private readonly Guid id;

    private readonly Guid batchId;

    public PiecemealBatchApprovedEvent(Guid id, Guid batchId) {
        this.id = id;
        this.batchId = batchId;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PiecemealBatchApprovedEvent>.Create(this, orgCode, username, stationName);

    public Guid Id => id;

    public Guid BatchId => batchId;

    /// <summary>
    /// Fixed at 30 and not settable, matching the default the other events use.
    /// </summary>
    public int EventStream => 30;
}
