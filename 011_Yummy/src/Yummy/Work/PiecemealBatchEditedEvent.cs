/*
 * Event produced by accepting an edit batch command. It records only which batch changed and the
 * command's id.
 */
using Yummy.Types;

namespace Yummy.Work;

public class PiecemealBatchEditedEvent : IYummyEvent
{
    private readonly Guid id;

    private readonly Guid batchId;

    public PiecemealBatchEditedEvent(Guid id, Guid batchId) {
        this.id = id;
        this.batchId = batchId;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PiecemealBatchEditedEvent>.Create(this, orgCode, username, stationName);

    public Guid Id => id;

    public Guid BatchId => batchId;

    /// <summary>
    /// The stream is constant 30, and the event holds only BatchId, not the edited batch data.
    /// </summary>
    public int EventStream => 30;
}
